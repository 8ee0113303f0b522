/*
 * Builds a port's options panel from a pin list, a threshold editor and the group creator. It also
 * exposes, for the port's row, the port name, whether any pin is on, and the current threshold.
 * Pin toggles raise HasEnabledPins through a callback, and a subscription on the threshold editor
 * raises PortThreshold, so the row follows changes made in the panel. The row's step commands are
 * the editor's own commands, and the subscription is released on dispose.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// A digital port's row in the properties sheet: its name and threshold, which steps up and
    /// down from the row, and the options panel it opens.
    /// </summary>
    public class DigitalPortGroupViewModel : ViewModelBase
    {
        private readonly DigitalPort port;
        private readonly IDisposable thresholdChanges;

        public DigitalPortGroupViewModel(DigitalPort port, CreateDigitalGroupViewModel createDigitalGroup, Action<ViewModelBase> showOption)
        {
            this.port = port;
            var threshold = new DigitalPortThresholdViewModel(port);
            OptionsPanel = new DigitalChannelsOptionsPanelViewModel(
                port.Name,
                new DigitalPinsViewModel(port, () => RaisePropertyChanged(nameof(HasEnabledPins))),
                threshold,
                createDigitalGroup);
            // The returned handle is kept so Dispose can stop these updates. PortThreshold has no
            // field of its own, so it must be raised from here whenever the editor's value
            // changes.
            thresholdChanges = threshold.AttachMethodUp(() => threshold.ThresholdValue, _ => RaisePropertyChanged(nameof(PortThreshold)));
            DecrementThresholdCommand = threshold.DecreaseThresholdValue;
            IncrementThresholdCommand = threshold.IncreaseThresholdValue;
            OpenOptionsPanelCommand = new ActionCommand(() => showOption(OptionsPanel));
        }

        public DigitalChannelsOptionsPanelViewModel OptionsPanel { get; }

        public string PortName => port.Name;

        /// <summary>
        /// The device has the port, so its row is shown.
        /// </summary>
        public bool IsVisible => true;

        /// <summary>
        /// Recomputed over all pins on each read; it is false when the port has no pins or when
        /// none is on.
        /// </summary>
        public bool HasEnabledPins => port.Pins.Any(pin => pin.Enabled);

        public EngineeringNumber PortThreshold => OptionsPanel.ThresholdViewModel.ThresholdValue;

        public ICommand DecrementThresholdCommand { get; }

        public ICommand IncrementThresholdCommand { get; }

        public ICommand OpenOptionsPanelCommand { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                thresholdChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
