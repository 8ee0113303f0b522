/*
 * Exposes the second threshold in volts, within plus or minus the engine's ThresholdLimit. It
 * borrows the first threshold's step size, a hundredth of ThresholdLimit, so both thresholds move
 * on the same grid. It is available only when HasThreshold2 holds: for two-threshold types and
 * Runt, while the trigger is on.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The trigger's second threshold, for the types that compare with two.
    /// </summary>
    public class TriggerThreshold2ViewModel : TriggerPropertyViewModelBase
    {
        public TriggerThreshold2ViewModel(TriggerModel model)
            : base(model)
        {
            // With a ThresholdLimit of 5 the step is 0.05. From 1.0, up gives round(20 + 1) * 0.05
            // = 1.05, and down gives 0.95, each clamped to the range -5 to 5.
            NextThreshold = new ActionCommand(() => Model.Threshold2 = Step(Model.Threshold2, TriggerThreshold1ViewModel.ThresholdStep(Model), Range, 1), () => IsAvailable);
            PreviousThreshold = new ActionCommand(() => Model.Threshold2 = Step(Model.Threshold2, TriggerThreshold1ViewModel.ThresholdStep(Model), Range, -1), () => IsAvailable);
        }

        public EngineeringNumber Threshold2
        {
            get => Number(Model.Threshold2);
            set => Model.Threshold2 = Clamp(value, Range);
        }

        protected override EngineeringUnit Unit => EngineeringUnit.Volts;

        public Range<EngineeringNumber> Range => Limits(-Model.Engine.ThresholdLimit, Model.Engine.ThresholdLimit);

        public override bool IsAvailable => Model.HasThreshold2;

        public ICommand NextThreshold { get; }

        public ICommand PreviousThreshold { get; }
    }
}
