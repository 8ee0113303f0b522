namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Whether the trigger's time delay is switched on.
    /// </summary>
    public class TriggerTimeDelayEnabledViewModel : TriggerPropertyViewModelBase
    {
        public TriggerTimeDelayEnabledViewModel(TriggerModel model)
            : base(model)
        {
        }

        public bool CurrentValue
        {
            get => Model.TimeDelayEnabled;
            set => Model.TimeDelayEnabled = value;
        }
    }
}
