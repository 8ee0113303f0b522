/*
 * Builds real AppKit views over the main window view model and works them with clicks, typing and
 * button presses. The tests check that each view passes the user's action through to its view
 * model. xUnit constructs the class once for each test, so every test gets a fresh
 * MainWindowViewModel. The constructor maps view model types to views in a ViewLocator and hands
 * that locator to the default IoC container as IViewLocator, so views can find the views for their
 * child view models. ViewTree.Tree walks a view's subviews, and Click presses the first button
 * whose text matches. Buttons are found by the resource keys their titles hold in these tests,
 * such as "CommonTerms.On".
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class MathsViewTests
    {
        /// <summary>
        /// Built as a field initializer, so it exists before the constructor registers the view
        /// mappings that views built later in each test rely on.
        /// </summary>
        private readonly MainWindowViewModel main = new MainWindowViewModel();

        public MathsViewTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            // The views of this area, as Bootstrapper.RegisterViewModels maps them.
            var locator = new ViewLocator();
            locator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorEnabledViewModel, SignalGeneratorEnabledView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinsItemViewModel, DigitalPinItemView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinEnabledViewModel, DigitalPinEnabledView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupPinViewModel, GroupPinView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupTogglePinViewModel, GroupTogglePinView>();
            locator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddDataSourceButtonViewModel, AddDataSourceButtonView>();
            locator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddFileButtonViewModel, AddFileButtonView>();
            locator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorBasicTabViewModel, SignalGeneratorBasicTabView>();
            locator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorSweepTabViewModel, SignalGeneratorSweepTabView>();
            locator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorTriggersTabViewModel, SignalGeneratorTriggersTabView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.Tabs.DigitalGroupChannelTabViewModel, DigitalGroupChannelTabView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.Tabs.DigitalGroupDisplayTabViewModel, GroupDisplayTabView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupPinsViewModel, GroupPinsView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinsViewModel, DigitalPinsView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPortThresholdViewModel, DigitalPortThresholdView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.CreateDigitalGroupViewModel, CreateDigitalGroupView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel, MathLibraryChannelView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.MathsChannelGroupViewModel, MathsChannelView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.MathsFormulaEntryViewModel, FormulaEntryView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.SectionsContainerViewModel, InsertItemsView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.InsertableItemViewModel, InsertableItemView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertSectionViewModel, InsertSectionView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertableItemRowViewModel, InsertableItemRowView>();
            locator.Register<Velbebex.ViewModels.MathsChannels.ValidatingTabs.MathsChannelRangeViewModel, MathsChannelRangeView>();
            locator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel, ReferenceWaveformGroupView>();
            locator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformPropertiesViewModel, ReferenceWaveformView2>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPortGroupViewModel, DigitalPortGroupView>();
            locator.Register<Velbebex.ViewModels.DigitalChannels.DigitalGroupViewModel, DigitalChannelView>();
            locator.Register<Velbebex.ViewModels.SignalGenerator.SignalGeneratorGroupViewModel, SignalGeneratorGroupView>();
            locator.Register<Velbebex.ViewModels.Toolbars.ToolsPanelViewModel, ToolsPanelView>();
            // The factory ignores the requested type and returns this one locator. Every request
            // for IViewLocator therefore shares the same mappings.
            container.Register<IViewLocator>().Factory(type => locator);
        }

        private static void Click(NSView root, string title)
        {
            // Matching on StringValue as well as Title finds buttons whose text is held only in
            // StringValue. First throws if no button matches, which fails the test at the click. A
            // mouse down and then a mouse up are sent with no event object.
            var button = Tree(root).OfType<NSButton>().First(b => b.Title == title || b.StringValue == title);
            button.MouseDown(null);
            button.MouseUp(null);
        }

        [Fact]
        public void SignalGeneratorBasicTabSwitchesGeneratorOn()
        {
            main.PropertiesSheet.SignalGeneratorGroupViewModel.ShowPanel.Execute(null);
            var basic = ((SignalGeneratorOptionsPanelViewModel)main.OptionsPanel.CurrentOption).SignalGeneratorBasicTabViewModel;

            // Clicking the On button inside the basic tab must reach the enabled view model, which
            // the view builds through the locator.
            Click(new SignalGeneratorBasicTabView(basic), "CommonTerms.On");

            Assert.True(basic.SignalGeneratorEnabledViewModel.IsOn);
        }

        [Fact]
        public void DigitalPortRowStepsThresholdAndPinsViewTogglesPin()
        {
            var port = main.PropertiesSheet.DigitalPortsList[0];
            var row = new DigitalPortGroupView(port);
            // The last ThemeSettingsItem in the port row is treated as the plus control. Pressing
            // it steps the threshold to 1.6, as in the view-model test.
            var plus = Tree(row).OfType<ThemeSettingsItem>().Last();
            plus.MouseDown(null);
            plus.MouseUp(null);

            // Clicking D3 in the pins view enables that pin, so the port reports it has enabled
            // pins.
            Click(new DigitalPinsView(port.OptionsPanel.DigitalPinsViewModel), "D3");

            Assert.Equal(1.6, port.PortThreshold.Value, 6);
            Assert.True(port.HasEnabledPins);
        }

        [Fact]
        public void CreateGroupButtonAddsGroupWhosePinsJoinIt()
        {
            var port = main.PropertiesSheet.DigitalPortsList[0].OptionsPanel;
            // The create-group button adds exactly one group. Single then fails if none or several
            // were added.
            Click(new CreateDigitalGroupView(port.CreateDigitalGroupViewModel), "DigitalPorts.CreateGroup");
            var pins = main.PropertiesSheet.DigitalGroupsList.Single().OptionsPanel.ChannelTabViewModel.GroupPinsViewModel;

            Click(new GroupPinsView(pins), "D4");

            Assert.Equal("D4", pins.IncludedPinViewModels.Single().Pin.Name);
        }

        [Fact]
        public void AddSectionButtonMakesReferenceWaveform()
        {
            var panel = main.PropertiesSheet.ReferenceWaveformOptionsPanelViewModel;

            // The add section shows a button per source channel. Pressing "B" creates a waveform
            // named after that channel.
            Click(new ReferenceWaveformAddSectionView(panel.ReferenceWaveformViewModel.AddSectionViewModel), "B");

            Assert.Equal("B", main.PropertiesSheet.ReferenceWaveformList.Single().Name);
        }

        [Fact]
        public void OptionsPanelTabsTellTheirViewModelsWhichTabIsChosen()
        {
            main.PropertiesSheet.SignalGeneratorGroupViewModel.ShowPanel.Execute(null);
            var generator = (SignalGeneratorOptionsPanelViewModel)main.OptionsPanel.CurrentOption;
            // Creating the group makes the group's panel current. The generator panel is kept in
            // its own variable so both panels can be tested.
            main.PropertiesSheet.DigitalPortsList[0].OptionsPanel.CreateDigitalGroupViewModel.CreateGroupCommand.Execute(null);
            var group = (DigitalGroupOptionsPanelViewModel)main.OptionsPanel.CurrentOption;

            Click(new SignalGeneratorOptionsPanel(generator), "Toolbars.SignalGenerator.Sweep.Heading");
            Click(new DigitalGroupOptionsPanel(group), "Toolbars.ChannelDisplayTabOptionLabel");

            // The generator panel stores the sweep heading key as its selected tab.
            Assert.Equal("Toolbars.SignalGenerator.Sweep.Heading", generator.SelectedTab);
            // The group panel stores its own tab identifier rather than the label that was
            // clicked.
            Assert.Equal("DigitalGroupOptionsPanelDisplayTab", group.SelectedTab);
        }

        [Fact]
        public void SheetRowsOpenTheirPanels()
        {
            var sheet = main.PropertiesSheet;
            sheet.DigitalPortsList[1].OptionsPanel.CreateDigitalGroupViewModel.CreateGroupCommand.Execute(null);
            // The panel is closed so that the assertions can only pass if the row click opens the
            // panel again.
            main.OptionsPanel.Close.Execute(null);

            Tree(new DigitalChannelView(sheet.DigitalGroupsList[0])).OfType<NSButton>().First().PerformClick(null);
            Assert.Same(sheet.DigitalGroupsList[0].OptionsPanel, main.OptionsPanel.CurrentOption);

            // The generator row is found by its first transparent button rather than its first
            // button. PerformClick is used instead of separate mouse down and up calls.
            Tree(new SignalGeneratorGroupView(sheet.SignalGeneratorGroupViewModel)).OfType<NSButton>().First(b => b.Transparent).PerformClick(null);
            Assert.IsType<SignalGeneratorOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void DigitalChannelsPanelStepsThreshold()
        {
            var port = main.PropertiesSheet.DigitalPortsList[0];
            // The threshold before the step is recorded so the test only needs an increase, not a
            // fixed value.
            var before = port.PortThreshold.Value;
            var stepper = Tree(new DigitalChannelsPanelView(port.OptionsPanel)).OfType<ScrollButtons>().Single();

            stepper.RightButton.MouseDown(null);
            stepper.RightButton.MouseUp(null);

            Assert.True(port.PortThreshold.Value > before);
        }

        [Fact]
        public void MathLibraryPanelAddsChannelBuiltInFormulaAndDetailsViews()
        {
            var panel = main.PropertiesSheet.MathLibraryOptionsPanelViewModel;
            var library = new MathLibraryOptionsPanelView(panel);
            // With no maths channels yet, the last table of library channels is hidden. The same
            // table must show once a channel exists.
            Assert.True(Tree(library).OfType<DataTableView<Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel>>().Last().Hidden);
            Click(library, "CommonTerms.Add");
            var editor = panel.MathChannelCollectionsViewModel.Editor;
            var formula = new FormulaEntryView2((MathsChannelFormulaViewModel)editor.ViewModels[0]);
            // The three button clicks build "sqrt(A)". The name is then typed into the first
            // editable field of the details view.
            Click(formula, "sqrt");
            Click(formula, "A");
            Click(formula, ")");
            var details = new MathsChannelDetailsView((MathsChannelDetailsViewModel)editor.ViewModels[1]);
            Tree(details).OfType<NSTextField>().First(f => f.Editable).HostType("M1");

            editor.NextCommand.Execute(null);
            editor.FinishCommand.Execute(null);

            Assert.Equal("sqrt(A)", main.PropertiesSheet.MathsChannelList.Single().Formula);
            Assert.False(Tree(library).OfType<DataTableView<Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel>>().Last().Hidden);
            Assert.Contains(Tree(library).OfType<MathLibraryChannelView>(), row => Tree(row).OfType<NSTextField>().Any(f => f.StringValue == "M1"));
            // The properties sheet must show exactly one maths channel row, whose single label
            // reads the new name.
            Assert.Equal("M1", Tree(Tree(new PropertiesSheetView(main.PropertiesSheet)).OfType<MathsChannelView>().Single()).OfType<EllipsizedLabel>().Single().StringValue);
            // Delete acts on the channel just added and empties the maths channel list.
            Click(library, "CommonTerms.Delete");
            Assert.Empty(main.PropertiesSheet.MathsChannelList);
        }

        [Fact]
        public void PropertiesSheetReferenceRowOpensItsPanel()
        {
            var sheet = main.PropertiesSheet;
            sheet.ReferenceWaveformOptionsPanelViewModel.ReferenceWaveformViewModel.AddSectionViewModel.AddButtons[0].CreateReferenceWaveform.Execute(null);
            var view = new PropertiesSheetView(sheet);
            // The view is built after the waveform exists so it includes its row. The panel is
            // then closed so the row click has to reopen it.
            main.OptionsPanel.Close.Execute(null);

            Tree(Tree(view).OfType<ReferenceWaveformGroupView>().Single()).OfType<NSButton>().First(b => b.Transparent).PerformClick(null);

            Assert.Same(sheet.ReferenceWaveformOptionsPanelViewModel, main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void ReferenceWaveformPropertiesViewRenamesChosenWaveform()
        {
            var panel = main.PropertiesSheet.ReferenceWaveformOptionsPanelViewModel.ReferenceWaveformViewModel;
            panel.AddSectionViewModel.AddButtons[0].CreateReferenceWaveform.Execute(null);
            var view = new ReferenceWaveformView2(panel.ManageSectionViewModel.ReferenceWaveformPropertiesVm);

            // Typing into the field that shows "A" renames the chosen waveform in the properties
            // sheet.
            Tree(view).OfType<NSTextField>().First(f => f.StringValue == "A").HostType("Saved");

            Assert.Equal("Saved", main.PropertiesSheet.ReferenceWaveformList.Single().Name);
        }
    }
}
