/*
 * Exposes the capture's pre-trigger share as a unitless percentage held in the model. Typed values
 * are clamped to 0 to 100. The two commands move the value in five-percent steps through the base
 * class's Step, and they are enabled only while the trigger is on.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// How much of the capture comes before the trigger, as a percentage.
    /// </summary>
    public class TriggerPreTriggerViewModel : TriggerPropertyViewModelBase
    {
        private const double StepPercent = 5;

        public TriggerPreTriggerViewModel(TriggerModel model)
            : base(model)
        {
            // Step first snaps the value to the five-percent grid and then moves it. From 47, up
            // gives round(47/5 + 1) * 5 = round(10.4) * 5 = 50, and down gives round(8.4) * 5 =
            // 40, each clamped into Range.
            NextPreTrigger = new ActionCommand(() => Model.PreTrigger = Step(Model.PreTrigger, StepPercent, Range, 1), () => IsAvailable);
            PreviousPreTrigger = new ActionCommand(() => Model.PreTrigger = Step(Model.PreTrigger, StepPercent, Range, -1), () => IsAvailable);
        }

        public EngineeringNumber PreTrigger
        {
            get => Number(Model.PreTrigger);
            set => Model.PreTrigger = Clamp(value, Range);
        }

        public Range<EngineeringNumber> Range => Limits(0, 100);

        public ICommand NextPreTrigger { get; }

        public ICommand PreviousPreTrigger { get; }
    }
}
