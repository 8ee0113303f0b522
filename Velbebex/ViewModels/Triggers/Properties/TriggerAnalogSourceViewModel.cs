namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The source of the types that watch an analog level.
    /// </summary>
    public class TriggerAnalogSourceViewModel : TriggerSourceViewModelBase
    {
        public TriggerAnalogSourceViewModel(TriggerModel model)
            : base(model)
        {
        }

        public override bool IsAvailable => Model.IsOn && !Model.IsPulseSource;
    }
}
