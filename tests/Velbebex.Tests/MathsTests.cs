/*
 * Drives the main window view model through its commands alone, with no views, and checks the
 * signal generator, digital ports, pins, groups, reference waveforms and maths channels. Each test
 * builds a fresh MainWindowViewModel, runs commands with a null parameter, then asserts on the
 * state that results. PressTool opens the more-tools panel, presses a named tool and returns
 * whichever options panel became current. CreateChannel starts a new maths channel and fills in
 * its formula and name through the editor. The "Host" collection keeps these tests from running in
 * parallel with other tests in that collection.
 */
using System.IO;
using System.Linq;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class MathsTests
    {
        [Fact]
        public void SignalGeneratorPanelSwitchesGeneratorOn()
        {
            var main = new MainWindowViewModel();
            main.PropertiesSheet.SignalGeneratorGroupViewModel.ShowPanel.Execute(null);
            var panel = Assert.IsType<SignalGeneratorOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            var enabled = panel.SignalGeneratorBasicTabViewModel.SignalGeneratorEnabledViewModel;

            enabled.On.Execute(null);

            Assert.True(enabled.IsOn);
            Assert.False(enabled.IsOff);
        }

        [Fact]
        public void PortThresholdStepsWithinLimits()
        {
            var port = new MainWindowViewModel().PropertiesSheet.DigitalPortsList[0];

            port.IncrementThresholdCommand.Execute(null);
            // One step up from the port's starting threshold gives 1.6. The comparison uses six
            // decimal places so that rounding in the step cannot fail the test.
            Assert.Equal(1.6, port.PortThreshold.Value, 6);

            // A value of 9, typed through the options panel, is above the top of the range. The
            // next increment must still leave the threshold at 5.
            port.OptionsPanel.ThresholdViewModel.ThresholdValue = new Common.Types.Engineering.EngineeringNumber(9, default);
            port.IncrementThresholdCommand.Execute(null);
            Assert.Equal(5, port.PortThreshold.Value);
        }

        [Fact]
        public void TogglingPinTellsPortItHasEnabledPins()
        {
            // The second port starts with no enabled pins. Its third pin, index 2, is expected to
            // carry the name D10.
            var port = new MainWindowViewModel().PropertiesSheet.DigitalPortsList[1];
            Assert.False(port.HasEnabledPins);

            port.OptionsPanel.DigitalPinsViewModel.DigitalPins[2].DigitalPinEnabled.ToggleDisplayed.Execute(null);

            Assert.True(port.HasEnabledPins);
            Assert.Equal("D10", port.OptionsPanel.DigitalPinsViewModel.DigitalPins[2].DigitalPinEnabled.DeviceName);
        }

        [Fact]
        public void CreatingGroupAddsItAndOpensItsPanel()
        {
            var main = new MainWindowViewModel();
            // The port panel is made current first, so the assertion shows that the new group's
            // panel replaces it.
            main.PropertiesSheet.DigitalPortsList[0].OpenOptionsPanelCommand.Execute(null);
            var portPanel = Assert.IsType<DigitalChannelsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);

            portPanel.CreateDigitalGroupViewModel.CreateGroupCommand.Execute(null);

            var group = Assert.Single(main.PropertiesSheet.DigitalGroupsList);
            Assert.Same(group.OptionsPanel, main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void GroupPinsMoveInOrderAndReverse()
        {
            var main = new MainWindowViewModel();
            main.PropertiesSheet.DigitalPortsList[0].OptionsPanel.CreateDigitalGroupViewModel.CreateGroupCommand.Execute(null);
            var pins = main.PropertiesSheet.DigitalGroupsList[0].OptionsPanel.ChannelTabViewModel.GroupPinsViewModel;
            // Both pins are taken from the excluded list before any toggle, because each toggle
            // moves a pin between the two lists and shifts the indices.
            var d3 = pins.ExcludedPinViewModels[3];
            var d5 = pins.ExcludedPinViewModels[5];

            d5.TogglePinViewModel.ToggleIncluded.Execute(null);
            d3.TogglePinViewModel.ToggleIncluded.Execute(null);
            d5.MoveUpCommand.Execute(null);
            Assert.Equal(new[] { d5, d3 }, pins.IncludedPinViewModels);
            Assert.True(d3.IncludedInGroup);

            pins.ReversePinSignificance.Execute(null);
            Assert.Equal(new[] { d3, d5 }, pins.IncludedPinViewModels);

            // Excluding d5 again puts it at index 4 rather than 5. d3, which sat ahead of it, is
            // still included and so is no longer in the excluded list.
            d5.TogglePinViewModel.ToggleIncluded.Execute(null);
            Assert.Equal(4, pins.ExcludedPinViewModels.IndexOf(d5));
            Assert.False(d5.TogglePinViewModel.Included);
        }

        [Fact]
        public void ReferenceWaveformToolAddsFromChannelAndFile()
        {
            var main = new MainWindowViewModel();
            var panel = (ReferenceWaveformOptionsPanelViewModel)PressTool(main, "ReferenceWaveforms");
            var add = panel.ReferenceWaveformViewModel.AddSectionViewModel.AddButtons;
            // Writes a two-line temporary file for the file button to load. The new waveform is
            // named after the file without its extension.
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "0.5", "1.5" });

            // The first add button builds a waveform from the first channel, so it is named "A".
            add[0].CreateReferenceWaveform.Execute(null);
            Assert.True(((ReferenceWaveformAddFileButtonViewModel)add.Last()).AddFromFile(file));

            Assert.Equal(new[] { "A", Path.GetFileNameWithoutExtension(file) }, main.PropertiesSheet.ReferenceWaveformList.Select(r => r.VirtualChannelGroupViewModel.VirtualChannelName));
            // A path that does not exist makes AddFromFile return false rather than throw.
            Assert.False(((ReferenceWaveformAddFileButtonViewModel)add.Last()).AddFromFile(file + ".missing"));
            File.Delete(file);
        }

        [Fact]
        public void ManagedReferenceKeepsNamesApartAndRemovesChosen()
        {
            var main = new MainWindowViewModel();
            var panel = (ReferenceWaveformOptionsPanelViewModel)PressTool(main, "ReferenceWaveforms");
            var manage = panel.ReferenceWaveformViewModel.ManageSectionViewModel;
            var fromA = panel.ReferenceWaveformViewModel.AddSectionViewModel.AddButtons[0].CreateReferenceWaveform;
            fromA.Execute(null);
            // Adding from A a second time yields "A 2", so the two names stay apart.
            fromA.Execute(null);
            var properties = manage.ReferenceWaveformPropertiesVm;
            Assert.Equal("A 2", properties.ChannelName);

            // Renaming to a name already in use marks the name invalid. The stored waveform keeps
            // "A 2", so an invalid name is not written through.
            properties.ChannelName = "A";
            Assert.False(properties.IsChannelNameValid);
            Assert.Equal("A 2", main.PropertiesSheet.ReferenceWaveformList[1].Name);

            manage.ReferenceWaveformChoices[0].Select.Execute(null);
            // After the chosen waveform is removed, the remaining waveform becomes the selected
            // choice.
            manage.RemoveCommand.Execute(null);
            Assert.Equal("A 2", Assert.Single(main.PropertiesSheet.ReferenceWaveformList).Name);
            Assert.True(manage.ReferenceWaveformChoices[0].IsSelected);
        }

        [Fact]
        public void MathChannelsToolCreatesChannelThroughEditor()
        {
            var main = new MainWindowViewModel();
            var collections = ((MathLibraryOptionsPanelViewModel)PressTool(main, "MathChannels")).MathChannelCollectionsViewModel;
            var editor = CreateChannel(collections, "M1");

            editor.NextCommand.Execute(null);
            editor.FinishCommand.Execute(null);

            var channel = Assert.Single(main.PropertiesSheet.MathsChannelList);
            Assert.Equal("sqrt(A)", channel.Formula);
            Assert.Equal("M1", channel.VirtualChannelGroupViewModel.VirtualChannelName);
            Assert.True(Assert.Single(collections.LoadedMathChannels).Active);
            // Finishing the editor adds the channel, marks it active in the library and clears
            // Editor back to null.
            Assert.Null(collections.Editor);

            // The delete command runs with no explicit choice here and still removes the only
            // channel.
            collections.DeleteMathChannelCommand.Execute(null);
            Assert.Empty(main.PropertiesSheet.MathsChannelList);
        }

        [Fact]
        public void EditorHoldsBackInvalidFormulaAndTakenName()
        {
            var collections = new MainWindowViewModel().PropertiesSheet.MathLibraryOptionsPanelViewModel.MathChannelCollectionsViewModel;
            var first = CreateChannel(collections, "M1");
            first.NextCommand.Execute(null);
            first.FinishCommand.Execute(null);
            var second = CreateChannel(collections, "M1");
            var entry = ((MathsChannelFormulaViewModel)second.ViewModels[0]).MathsFormulaEntryViewModel;

            // Backspace removes the closing parenthesis. The unbalanced formula then blocks Next.
            entry.BackspaceCommand.Execute(null);
            Assert.Equal("sqrt(A", entry.Formula);
            Assert.False(second.NextCommand.CanExecute(null));
            entry.Insert(")");
            second.NextCommand.Execute(null);
            // With the formula fixed, Next runs, but Finish stays disabled because the name M1 is
            // already taken by the first channel.
            Assert.False(second.FinishCommand.CanExecute(null));
        }

        /// <summary>
        /// Opens the editor through the collection's create command. It inserts one item from each
        /// of three formula sections, in the order the tests need to get "sqrt(A)", then names the
        /// channel on the second tab. It returns the editor while it is still open, so the caller
        /// decides whether to press Next and Finish.
        /// </summary>
        private static Velbebex.ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel CreateChannel(MathChannelCollectionsViewModel collections, string name)
        {
            collections.CreateNewMathChannelCommand.Execute(null);
            var editor = collections.Editor;
            var sections = ((MathsChannelFormulaViewModel)editor.ViewModels[0]).InsertFormulaItemSectionsViewModel.Sections;
            sections[2].Items[0].InsertableItems[0].Insert.Execute(null);
            sections[0].Items[0].InsertableItems[0].Insert.Execute(null);
            sections[1].Items[0].InsertableItems[6].Insert.Execute(null);
            ((MathsChannelDetailsViewModel)editor.ViewModels[1]).ChannelName = name;
            return editor;
        }

        /// <summary>
        /// Single throws unless there is exactly one more-tools toolbar and exactly one tool with
        /// the given name. A wrong name therefore fails loudly instead of pressing the wrong tool.
        /// </summary>
        private static object PressTool(MainWindowViewModel main, string name)
        {
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            ((MoreToolsOptionsPanelViewModel)main.OptionsPanel.CurrentOption).Items.Single(i => i.Tool.Name == name).PressButton.Execute(null);
            return main.OptionsPanel.CurrentOption;
        }
    }
}
