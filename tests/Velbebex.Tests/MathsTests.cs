using System.Linq;
using Velbebex.ViewModels.DigitalChannels;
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
            Assert.Equal(1.6, port.PortThreshold.Value, 6);

            port.OptionsPanel.ThresholdViewModel.ThresholdValue = new Common.Types.Engineering.EngineeringNumber(9, default);
            port.IncrementThresholdCommand.Execute(null);
            Assert.Equal(5, port.PortThreshold.Value);
        }

        [Fact]
        public void TogglingPinTellsPortItHasEnabledPins()
        {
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
            var d3 = pins.ExcludedPinViewModels[3];
            var d5 = pins.ExcludedPinViewModels[5];

            d5.TogglePinViewModel.ToggleIncluded.Execute(null);
            d3.TogglePinViewModel.ToggleIncluded.Execute(null);
            d5.MoveUpCommand.Execute(null);
            Assert.Equal(new[] { d5, d3 }, pins.IncludedPinViewModels);
            Assert.True(d3.IncludedInGroup);

            pins.ReversePinSignificance.Execute(null);
            Assert.Equal(new[] { d3, d5 }, pins.IncludedPinViewModels);

            d5.TogglePinViewModel.ToggleIncluded.Execute(null);
            Assert.Equal(4, pins.ExcludedPinViewModels.IndexOf(d5));
            Assert.False(d5.TogglePinViewModel.Included);
        }
    }
}
