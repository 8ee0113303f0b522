/*
 * Drives the channel option views by building AppKit views over view models taken from a fresh
 * MainWindowViewModel, pressing their buttons or typing into their fields, then checking the
 * channel group's values. OpenPanel opens the first channel's options panel so a test can reach
 * its tab view models, and Click and Press send a mouse-down then a mouse-up to a button. The
 * probe editor and probe list tests register view model and view pairs with the shared view
 * locator before building views that look up their children through it. The zero offset test
 * installs ConfirmingDialogs as the dialog service and unregisters it in a finally block, because
 * the IoC container is shared by every test in the Host collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests that change
    /// VelbebexIoC.Default or its view locator never run at the same time.
    /// </summary>
    [Collection("Host")]
    public class ChannelsViewTests
    {
        /// <summary>
        /// Each test gets a new instance, so this runs before every test; the IsRegistered check
        /// keeps the view locator from being registered a second time in the shared container.
        /// </summary>
        public ChannelsViewTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            if (!container.IsRegistered<Velbebex.MVVM.ViewLocation.IViewLocator>())
                container.Register<Velbebex.MVVM.ViewLocation.IViewLocator, Velbebex.MVVM.ViewLocation.ViewLocator>().PreCreateInstance();
        }

        /// <summary>
        /// Finds the first button whose Title or StringValue matches, so a checkbox or radio button
        /// can be found by either. First throws if none matches, which fails the test at once.
        /// </summary>
        private static void Click(NSView root, string title)
        {
            var button = Tree(root).OfType<NSButton>().First(b => b.Title == title || b.StringValue == title);
            button.MouseDown(null);
            button.MouseUp(null);
        }

        /// <summary>
        /// Executing ShowPanel on the first channel's group makes that channel's panel the
        /// CurrentOption; the cast throws if the options panel shows something else.
        /// </summary>
        private static ChannelOptionsPanelViewModel OpenPanel(out ChannelGroupViewModel group)
        {
            var main = new MainWindowViewModel();
            group = main.PropertiesSheet.ChannelList[0].ChannelGroupViewModel;
            group.ShowPanel.Execute(null);
            return (ChannelOptionsPanelViewModel)main.OptionsPanel.CurrentOption;
        }

        [Fact]
        public void OptionViewsSwitchChannelInversionAndCoupling()
        {
            var tab = OpenPanel(out var group).VerticalTabViewModel;

            // Each click goes through the view's own button so the binding to the option view
            // model is exercised, not just the command.
            Click(new ChannelInvertOptionView(tab.InvertOptionViewModel), "CommonTerms.On");
            Click(new ChannelCouplingView(tab.CouplingOptionViewModel), "Toolbars.ChannelCouplingChoice0Text");
            Click(new ChannelEnabledOptionView(tab.EnabledViewModel), "CommonTerms.Off");

            Assert.True(group.IsDataInverted);
            Assert.Equal(Velbebex.Interfaces.DalDefinitions.Coupling.Choice0, group.Coupling);
            Assert.False(group.IsEnabled);
        }

        [Fact]
        public void ZeroOffsetResultsViewTellsOfTheOverrange()
        {
            OpenPanel(out var group);
            var view = new ZeroOffsetResultsView(new ZeroOffsetResultsViewModel(group.CurrentRange));

            // The view is built on the group's current range straight after the panel opens, and
            // the overrange message is expected among its text fields.
            Assert.Contains(Tree(view.ContentView).OfType<NSTextField>(), f => f.StringValue == "Channel.ZeroOffsetOverrange");
        }

        [Fact]
        public void ChannelNameViewRenamesTheChannelAndRefusesAnEmptyName()
        {
            var panel = OpenPanel(out var group);
            var view = new ChannelNameView(panel.DisplayTabViewModel.ChannelNameViewModel);
            // Last is taken because the editable name field comes after any label in the view
            // tree.
            var field = Tree(view).OfType<NSTextField>().Last();

            field.HostType("Injector");
            // A name that is only a space is refused: the channel keeps "Injector" and the field
            // is set back to it.
            field.HostType(" ");

            Assert.Equal("Injector", group.ChannelName);
            Assert.Equal("Injector", field.StringValue);
        }

        [Fact]
        public void AnalogOffsetAndLowPassViewsStepTheirValues()
        {
            var panel = OpenPanel(out var group);
            var offsetView = new AnalogOffsetOptionView(panel.VerticalTabViewModel.AnalogOffsetOptionViewModel);
            var lowPass = panel.DspTabViewModel.LowPassFilterOptionViewModel;
            var lowPassView = new ChannelLowPassFilterView(lowPass);

            // One step right from the start moves the offset to a tenth of the range maximum. For
            // example, a maximum of 5 gives an offset of 0.5, compared to 9 decimal places.
            Press(Tree(offsetView).OfType<StepperView>().Single().RightButton);
            Click(lowPassView, "Toolbars.ChannelLowPassOptionEnabled");
            // The filter is enabled before its stepper is pressed; one step left is expected to
            // leave the threshold at half the filter range's maximum.
            Press(Tree(lowPassView).OfType<StepperView>().Single().LeftButton);

            Assert.Equal(group.CurrentRange.Max.Value / 10, group.AnalogOffset.Value, 9);
            // The offset field must show the same text the engineering number converter gives for
            // the group's new offset.
            Assert.Equal(ValueConverters.FormatEngineeringNumber(new object[] { group.AnalogOffset }), Tree(offsetView).OfType<RangeInputView<ChannelAnalogOffsetOptionViewModel>>().Single().Text);
            Assert.True(group.IsFilterEnabled);
            Assert.Equal(lowPass.Range.Max.Value / 2, lowPass.Threshold.Value);
        }

        [Fact]
        public void ProbeEditorViewsNameTheProbeAndSetItsUnitScalingAndFilter()
        {
            var panel = OpenPanel(out var group);
            var manage = panel.ProbesTabViewModel.ManageProbesViewModel;
            var locator = VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>();
            // The editor builds its pages through the locator, so each page view model and each of
            // its child view models needs a view type registered before the views below are
            // created.
            locator.Register<ProbeDetailsViewModel, ProbeDetailsView>();
            locator.Register<ProbeDetailsUnitsViewModel, ProbeUnitsView>();
            locator.Register<UnitSourceItemViewModel, UnitSourceItemView>();
            locator.Register<ProbeScalingViewModel, ProbeScalingView>();
            locator.Register<ProbesScalingEquationViewModel, ProbesScalingView>();
            locator.Register<ProbesScalingTableViewModel, ProbesScalingTableView>();
            locator.Register<ProbeOptionsViewModel, ProbeOptionsView>();
            locator.Register<SoftwareFilterSelectionOptionViewModel, SoftwareFilterSelectionView>();
            locator.Register<SoftwareFilterSelectionItemViewModel, SoftwareFilterSelectionItemView>();
            locator.Register<ProbeOptionsLowCutoffFrequencyViewModel, ProbeLowCutoffView>();
            locator.Register<ProbeRangesViewModel, ProbeRangesView>();
            // AddProbe makes a new probe and EditProbeInLibrary opens it, which sets
            // manage.Editor.
            manage.AddProbe.Execute(null);
            manage.EditProbeInLibrary.Execute(null);
            var editor = manage.Editor;

            var details = new ProbeDetailsView(editor.Details);
            // The first editable field on the details page takes the probe's name.
            Tree(details).OfType<NSTextField>().First(f => f.Editable).HostType("Clamp");
            // Pressing "Amps" is expected to set the probe's unit to "A".
            Click(details, "Amps");
            var scaling = new ProbeScalingView(editor.Scaling);
            // Switching to the table and back to the equation checks that the toggle sets
            // TableVisible before the scale is typed into the equation view.
            Click(scaling, "Probes.ScalingTable");
            Assert.True(editor.Scaling.TableVisible);
            Click(scaling, "Probes.ScalingEquation");
            // Only the equation view's subtree is searched, so the first editable field found
            // there is the scale field.
            Tree(scaling).OfType<ProbesScalingView>().Single().Subviews.SelectMany(Tree).OfType<NSTextField>().First(f => f.Editable).HostType("10");
            var options = new ProbeOptionsView(editor.Options);
            Click(options, "HighPass");
            // With HighPass chosen, one step right on the low cutoff stepper is expected to give a
            // cutoff of 2.
            Press(Tree(options).OfType<StepperView>().Single().RightButton);
            // Three Next steps walk the lightbox to its last page, and Finish applies the edited
            // probe to the channel.
            editor.Lightbox.NextCommand.Execute(null);
            editor.Lightbox.NextCommand.Execute(null);
            editor.Lightbox.NextCommand.Execute(null);
            editor.Lightbox.FinishCommand.Execute(null);

            var probe = panel.ProbesTabViewModel.ProbeOptionViewModel.SelectedProbe;
            Assert.Equal("Clamp", group.ProbeName);
            Assert.Equal("A", probe.Unit);
            Assert.Equal(10, probe.Scale);
            Assert.Equal(Velbebex.GarraRio.Reactive.Probes.ProbeSoftwareFilter.HighPass, probe.SoftwareFilter);
            Assert.Equal(2, probe.LowCutoff);
        }

        [Fact]
        public void ScalingExamplesShowEachInputBesideWhatItReadsAs()
        {
            var equation = new ProbesScalingEquationViewModel(new Velbebex.GarraRio.Reactive.Probes.LibraryProbe("1", 10, true));
            var texts = Tree(new ProbesScalingView(equation)).OfType<NSTextField>().Select(f => f.StringValue).ToList();

            // For each table row, the text field straight after the row's input text must show its
            // output text, so input and output sit side by side in the view tree.
            Assert.All(equation.TableItems, row => Assert.Equal(row.OutputValue, texts[texts.IndexOf(row.InputValue) + 1]));
        }

        [Fact]
        public void TheCustomProbeButtonShowsTheNameOfTheProbeAdded()
        {
            var probes = OpenPanel(out _).ProbesTabViewModel;
            var locator = VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>();
            // The probe list creates a view for each row and button view model through the
            // locator, so each type needs its view registered before ProbeGroupListView is built.
            locator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ProbeGroupRowViewModel, ProbeGroupRowView>();
            locator.Register<Velbebex.ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel, X1ProbeParentButton>();
            locator.Register<Velbebex.ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel, BuiltInProbeParentButton>();
            locator.Register<Velbebex.ViewModels.ChannelOptions.Probes.CustomProbeParentButtonViewModel, CustomProbeParentButton>();
            locator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ProbeKFactorViewModel, ProbeKFactorView>();
            var list = new ProbeGroupListView(probes.ProbeOptionViewModel);

            // The probe is added after the list view exists, so the test checks that the list
            // updates its custom probe button rather than only building it.
            probes.ManageProbesViewModel.AddProbe.Execute(null);

            Assert.Equal(probes.ProbeOptionViewModel.SelectedProbe.Name, Tree(list).OfType<CustomProbeParentButton>().Single().Title);
        }

        [Fact]
        public void ChannelLabelsViewTakesNotesForEachChannel()
        {
            var main = new MainWindowViewModel();
            var labels = new ChannelLabelsViewportMemberViewModel(main.PropertiesSheet.ChannelList.Select(c => c.ChannelGroupViewModel));
            var view = new ChannelLabelsViewportMemberView(labels);
            // One ChannelLabelInformationView is expected for each channel; the asserts below
            // expect four.
            var rows = Tree(view).OfType<ChannelLabelInformationView>().ToArray();

            // Typing into the third row's first editable field must set the notes of the third
            // channel in ChannelsCollection.
            Tree(rows[2]).OfType<NSTextField>().First(f => f.Editable).HostType("misfire");

            Assert.Equal(4, rows.Length);
            Assert.Equal("misfire", labels.ChannelsCollection[2].Notes);
        }

        [Fact]
        public void ChannelLabelPresetKeepsTheChosenNameWhenTheCultureChanges()
        {
            var main = new MainWindowViewModel();
            var labels = new ChannelLabelsViewportMemberViewModel(main.PropertiesSheet.ChannelList.Select(c => c.ChannelGroupViewModel));
            var view = new ChannelLabelsViewportMemberView(labels);
            var preset = Tree(Tree(view).OfType<ChannelLabelInformationView>().First()).OfType<AutoCompleteButton>().Single();
            var presets = labels.ChannelsCollection[0].ChannelLabelAutoCompleteListBoxVm;
            // Setting FilterString and then running AddListItemCommand adds "Crank" as a preset
            // and chooses it for the first channel.
            presets.FilterString = "Crank";
            presets.AddListItemCommand.Execute(null);

            var localizer = new Localizer();
            var culture = localizer.Culture;
            // Switches to a culture other than the current one and back. For example, if the
            // current culture is "fr" it goes to "de", otherwise to "fr", so the culture always
            // changes twice.
            localizer.Culture = new System.Globalization.CultureInfo(culture.Name == "fr" ? "de" : "fr");
            localizer.Culture = culture;

            Assert.Equal("Crank", preset.Title);
        }

        /// <summary>
        /// Sends the same mouse-down and mouse-up pair as Click, for a button already found, such
        /// as a stepper's arrow.
        /// </summary>
        private static void Press(NSButton button)
        {
            button.MouseDown(null);
            button.MouseUp(null);
        }

        [Fact]
        public void ZeroOffsetViewZeroesAfterConfirmationWindow()
        {
            var tab = OpenPanel(out var group).VerticalTabViewModel;
            var shown = new List<ViewModelBase>();
            // The registration replaces the dialog service used by the zero offset command, so the
            // confirmation window is really built and its Continue button pressed.
            VelbebexIoC.Default.Register<Velbebex.MVVM.DialogService.IDialogService, ConfirmingDialogs>();
            // Shown must be set before the click, because ShowModal adds to it and a null list
            // would throw.
            ConfirmingDialogs.Shown = shown;
            try
            {
                Click(new ZeroOffsetView(tab.ChannelZeroOffsetViewModel), "Channel.Zero");
            }
            finally
            {
                // Unregistering in finally keeps the confirming service from leaking into later
                // tests even when the click throws.
                VelbebexIoC.Default.UnRegister<ConfirmingDialogs>();
            }

            // Exactly one dialog must have been shown, and it must be the zero offset
            // confirmation.
            Assert.IsType<Velbebex.ViewModels.Dialogs.ZeroOffset.ZeroOffsetConfirmationViewModel>(Assert.Single(shown));
            Assert.True(group.IsZeroOffsetActive);
        }

        [Fact]
        public void ChannelGroupViewStepsRangeAndOpensPanel()
        {
            var main = new MainWindowViewModel();
            // The third channel is used here, not the first that OpenPanel uses.
            var group = main.PropertiesSheet.ChannelList[2].ChannelGroupViewModel;
            var view = new ChannelGroupView(group);
            // Labels are collected before the range changes; labels[1] is the one that shows the
            // range text.
            var labels = Tree(view).OfType<EllipsizedLabel>().ToArray();

            view.LeftButton.MouseDown(null);
            view.LeftButton.MouseUp(null);
            // GetType() == typeof(NSButton) skips every NSButton subclass, so only a plain
            // NSButton in the view is pressed; mouse-down alone is expected to open the panel and
            // set IsHovered.
            Tree(view).OfType<NSButton>().First(b => b.GetType() == typeof(NSButton)).MouseDown(null);

            Assert.Equal(group.CurrentRange.ToResourceString(1, true), labels[1].StringValue);
            // One step left is expected to bring the range maximum to 10, and the range label must
            // show the same text as ToResourceString(1, true).
            Assert.Equal(10, group.CurrentRange.Max.Value);
            Assert.Same(main.PropertiesSheet.ChannelList[2].PanelViewModel, main.OptionsPanel.CurrentOption);
            Assert.True(view.IsHovered);
        }

        [Fact]
        public void StepButtonsComeOnAgainOnceTheValueLeavesTheirEnd()
        {
            var panel = OpenPanel(out var group);
            var groupView = new ChannelGroupView(group);
            var resEnhance = Tree(new ChannelResEnhanceOptionView(panel.DspTabViewModel.ResEnhanceOptionViewModel)).OfType<ScrollButtons>().Single();
            var lowPassView = new ChannelLowPassFilterView(panel.DspTabViewModel.LowPassFilterOptionViewModel);
            var lowPass = Tree(lowPassView).OfType<StepperView>().Single();

            // Selecting range 8 and stepping each control once moves each value off one end of its
            // range, so the button for that end must be enabled again.
            panel.VerticalTabViewModel.RangeOptionsViewModel.RangeList[8].SelectRange.Execute(null);
            Press(resEnhance.RightButton);
            Click(lowPassView, "Toolbars.ChannelLowPassOptionEnabled");
            Press(lowPass.LeftButton);

            Assert.True(groupView.RightButton.Enabled);
            Assert.True(resEnhance.LeftButton.Enabled);
            Assert.True(lowPass.RightButton.Enabled);
        }

        /// <summary>
        /// Shows each dialog's window as the program would, and presses its Continue button.
        /// </summary>
        private class ConfirmingDialogs : Velbebex.MVVM.DialogService.IDialogService
        {
            /// <summary>
            /// Static because the container creates the service itself, so the test hands the list
            /// over through this field.
            /// </summary>
            public static List<ViewModelBase> Shown;

            /// <summary>
            /// Show goes through ShowModal, so both calls are recorded and confirmed.
            /// </summary>
            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);

            public Velbebex.MVVM.DialogService.Result ShowModal(ViewModelBase viewModel)
            {
                Shown.Add(viewModel);
                // The cast throws for any view model other than the zero offset confirmation, so
                // only that dialog can be shown through this service.
                var window = new ZeroOffsetConfirmationView((Velbebex.ViewModels.Dialogs.ZeroOffset.ZeroOffsetConfirmationViewModel)viewModel);
                Click(window.ContentView, "CommonTerms.Continue");
                return Velbebex.MVVM.DialogService.Result.OK;
            }
        }
    }
}
