/*
 * Exposes the trigger's time delay in seconds, from zero up to the engine's MaxTime. The commands
 * step it through Step125 from MinTime and clamp the result. TriggerType reports None whenever the
 * trigger is off, so the view can treat an off trigger like one with no type.
 */
using Velbebex.Interfaces.Triggers;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// How long after the trigger the capture is placed, within the device's longest delay.
    /// </summary>
    public class TriggerTimeDelayViewModel : TriggerPropertyViewModelBase
    {
        public TriggerTimeDelayViewModel(TriggerModel model)
            : base(model)
        {
            NextTimeDelay = new ActionCommand(() => Model.TimeDelay = Step125(Model.TimeDelay, Model.Engine.MinTime, Range, 1), () => IsAvailable);
            PreviousTimeDelay = new ActionCommand(() => Model.TimeDelay = Step125(Model.TimeDelay, Model.Engine.MinTime, Range, -1), () => IsAvailable);
        }

        public EngineeringNumber TimeDelay
        {
            get => Number(Model.TimeDelay);
            set => Model.TimeDelay = Clamp(value, Range);
        }

        protected override EngineeringUnit Unit => EngineeringUnit.Seconds;

        /// <summary>
        /// The lower bound is zero, not MinTime as for pulse times, so a typed 0 is kept as no
        /// delay.
        /// </summary>
        public Range<EngineeringNumber> Range => Limits(0, Model.Engine.MaxTime);

        public TriggerType TriggerType => Model.IsOn ? Model.Type : TriggerType.None;

        public ICommand NextTimeDelay { get; }

        public ICommand PreviousTimeDelay { get; }
    }
}
