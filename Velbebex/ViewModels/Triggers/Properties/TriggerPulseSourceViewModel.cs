namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The source of the types that time pulses.
    /// </summary>
    public class TriggerPulseSourceViewModel : TriggerSourceViewModelBase
    {
        public TriggerPulseSourceViewModel(TriggerModel model)
            : base(model)
        {
        }

        public override bool IsAvailable => Model.IsOn && Model.IsPulseSource;
    }
}
