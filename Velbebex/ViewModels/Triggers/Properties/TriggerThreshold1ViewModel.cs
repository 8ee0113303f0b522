using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The trigger's first, or only, threshold, within the input range of the device.
    /// </summary>
    public class TriggerThreshold1ViewModel : TriggerPropertyViewModelBase
    {
        public TriggerThreshold1ViewModel(TriggerModel model)
            : base(model)
        {
            NextThreshold = new ActionCommand(() => Model.Threshold1 = Step(Model.Threshold1, ThresholdStep(Model), Range, 1), () => IsAvailable);
            PreviousThreshold = new ActionCommand(() => Model.Threshold1 = Step(Model.Threshold1, ThresholdStep(Model), Range, -1), () => IsAvailable);
        }

        public EngineeringNumber Threshold1
        {
            get => Number(Model.Threshold1);
            set => Model.Threshold1 = Clamp(value, Range);
        }

        protected override EngineeringUnit Unit => EngineeringUnit.Volts;

        public Range<EngineeringNumber> Range => Limits(-Model.Engine.ThresholdLimit, Model.Engine.ThresholdLimit);

        /// <summary>
        /// Whether a second threshold is shown beside this one.
        /// </summary>
        public bool IsTwoAvailable => Model.HasThreshold2;

        public ICommand NextThreshold { get; }

        public ICommand PreviousThreshold { get; }

        /// <summary>
        /// Thresholds step by a hundredth of the input range.
        /// </summary>
        internal static double ThresholdStep(TriggerModel model)
        {
            return model.Engine.ThresholdLimit / 100;
        }
    }
}
