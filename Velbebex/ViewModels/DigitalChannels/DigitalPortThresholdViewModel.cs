/*
 * Edits a port's threshold by writing it straight to the port. Every value set, typed or stepped,
 * is first clamped to the port's minimum and maximum. The getter rebuilds a unitless number from
 * the port on each read, so no copy is kept here.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The logic threshold of a digital port, in volts: typed, or stepped up and down, within the
    /// port's limits.
    /// </summary>
    public class DigitalPortThresholdViewModel : ViewModelBase
    {
        private readonly DigitalPort port;

        public DigitalPortThresholdViewModel(DigitalPort port)
        {
            this.port = port;
            ThresholdRange = new Range<EngineeringNumber>(
                new EngineeringNumber(DigitalPort.MinimumThreshold, EngineeringUnit.Empty),
                new EngineeringNumber(DigitalPort.MaximumThreshold, EngineeringUnit.Empty));
            // Each step moves by the port's threshold step from the current value, and the setter
            // then clamps the result. Stepping down at the minimum therefore ends at the minimum
            // and raises nothing.
            DecreaseThresholdValue = new ActionCommand(() => ThresholdValue = ThresholdRange.Step(ThresholdValue, -DigitalPort.ThresholdStep));
            IncreaseThresholdValue = new ActionCommand(() => ThresholdValue = ThresholdRange.Step(ThresholdValue, DigitalPort.ThresholdStep));
        }

        public Range<EngineeringNumber> ThresholdRange { get; }

        public EngineeringNumber ThresholdValue
        {
            get => new EngineeringNumber(port.Threshold, EngineeringUnit.Empty);
            set
            {
                var threshold = ThresholdRange.Clamp(value.Value).Value;
                // Returning when the clamped value already equals the port's value keeps repeated
                // steps at a limit from writing or raising change notices.
                if (threshold == port.Threshold)
                    return;
                port.Threshold = threshold;
                RaisePropertyChanged();
            }
        }

        public ICommand DecreaseThresholdValue { get; }

        public ICommand IncreaseThresholdValue { get; }
    }
}
