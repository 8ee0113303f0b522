/*
 * Exposes Model.Hysteresis as an engineering number limited to the range 0 to the engine's
 * MaxHysteresis. Typed values go through Clamp against that range. The two commands pass
 * StepPercent and the range to Step, with +1 or -1 as the direction.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The trigger's hysteresis, as a percentage of the input range.
    /// </summary>
    public class TriggerHysteresisViewModel : TriggerPropertyViewModelBase
    {
        private const double StepPercent = 0.5;

        public TriggerHysteresisViewModel(TriggerModel model)
            : base(model)
        {
            // Range is read each time a command runs, so a new MaxHysteresis applies at once.
            NextHysteresis = new ActionCommand(() => Model.Hysteresis = Step(Model.Hysteresis, StepPercent, Range, 1), () => IsAvailable);
            PreviousHysteresis = new ActionCommand(() => Model.Hysteresis = Step(Model.Hysteresis, StepPercent, Range, -1), () => IsAvailable);
        }

        public EngineeringNumber Hysteresis
        {
            get => Number(Model.Hysteresis);
            set => Model.Hysteresis = Clamp(value, Range);
        }

        /// <summary>
        /// Rebuilt on every read from the engine's current maximum.
        /// </summary>
        public Range<EngineeringNumber> Range => Limits(0, Model.Engine.MaxHysteresis);

        public ICommand NextHysteresis { get; }

        public ICommand PreviousHysteresis { get; }
    }
}
