/*
 * Exposes the model's first pulse time in seconds, bounded by the engine's MinTime and MaxTime.
 * Typed values are clamped into that range. The commands step the time through Step125, with
 * MinTime as the smallest value, and clamp the result. Availability follows HasPulseTimes, so the
 * control applies only to pulse trigger types while the trigger is on.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The pulse types' first, or only, pulse time.
    /// </summary>
    public class TriggerPulseTime1ViewModel : TriggerPropertyViewModelBase
    {
        public TriggerPulseTime1ViewModel(TriggerModel model)
            : base(model)
        {
            // Range is rebuilt from the engine on each execution, so the step always uses the
            // engine's current limits.
            NextPulseTime = new ActionCommand(() => Model.PulseTime1 = Step125(Model.PulseTime1, Model.Engine.MinTime, Range, 1), () => IsAvailable);
            PreviousPulseTime = new ActionCommand(() => Model.PulseTime1 = Step125(Model.PulseTime1, Model.Engine.MinTime, Range, -1), () => IsAvailable);
        }

        public EngineeringNumber PulseTime
        {
            get => Number(Model.PulseTime1);
            set => Model.PulseTime1 = Clamp(value, Range);
        }

        protected override EngineeringUnit Unit => EngineeringUnit.Seconds;

        public Range<EngineeringNumber> Range => Limits(Model.Engine.MinTime, Model.Engine.MaxTime);

        public override bool IsAvailable => Model.HasPulseTimes;

        /// <summary>
        /// Whether a second pulse time is shown beside this one.
        /// </summary>
        public bool IsTwoAvailable => Model.HasPulseTime2;

        public ICommand NextPulseTime { get; }

        public ICommand PreviousPulseTime { get; }
    }
}
