using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The second pulse time, for the conditions that compare a pulse with a range of two.
    /// </summary>
    public class TriggerPulseTime2ViewModel : TriggerPropertyViewModelBase
    {
        public TriggerPulseTime2ViewModel(TriggerModel model)
            : base(model)
        {
            NextPulseTime = new ActionCommand(() => Model.PulseTime2 = Step125(Model.PulseTime2, Model.Engine.MinTime, Range, 1), () => IsAvailable);
            PreviousPulseTime = new ActionCommand(() => Model.PulseTime2 = Step125(Model.PulseTime2, Model.Engine.MinTime, Range, -1), () => IsAvailable);
        }

        public EngineeringNumber PulseTime
        {
            get => Number(Model.PulseTime2);
            set => Model.PulseTime2 = Clamp(value, Range);
        }

        protected override EngineeringUnit Unit => EngineeringUnit.Seconds;

        public Range<EngineeringNumber> Range => Limits(Model.Engine.MinTime, Model.Engine.MaxTime);

        /// <summary>
        /// Whether the pulse types' times are in use at all.
        /// </summary>
        public bool IsEnabled => Model.HasPulseTimes;

        public override bool IsAvailable => Model.HasPulseTime2;

        public ICommand NextPulseTime { get; }

        public ICommand PreviousPulseTime { get; }
    }
}
