/*
 * Gathers a digital port's name and three view models handed in by the caller into one object the
 * options panel can bind to. Nothing is created or computed here.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of a digital port: its pins, its threshold, and the creation of digital
    /// groups.
    /// </summary>
    public class DigitalChannelsOptionsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// The four arguments are stored as given, with no null checks, and no Dispose override
        /// here releases them.
        /// </summary>
        public DigitalChannelsOptionsPanelViewModel(string portName, DigitalPinsViewModel digitalPinsViewModel, DigitalPortThresholdViewModel thresholdViewModel, CreateDigitalGroupViewModel createDigitalGroupViewModel)
        {
            PortName = portName;
            DigitalPinsViewModel = digitalPinsViewModel;
            ThresholdViewModel = thresholdViewModel;
            CreateDigitalGroupViewModel = createDigitalGroupViewModel;
        }

        public string PortName { get; }

        public DigitalPinsViewModel DigitalPinsViewModel { get; }

        public DigitalPortThresholdViewModel ThresholdViewModel { get; }

        public CreateDigitalGroupViewModel CreateDigitalGroupViewModel { get; }
    }
}
