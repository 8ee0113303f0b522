using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// One input the trigger can watch; choosing it makes it the trigger's source.
    /// </summary>
    public class TriggerSourceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly TriggerModel model;

        public TriggerSourceItemViewModel(TriggerModel model, string source)
            : base(source)
        {
            this.model = model;
            Refresh();
        }

        internal void Refresh()
        {
            IsSelected = model.Source == Name;
        }

        protected override void OnSelect()
        {
            model.Source = Name;
        }
    }
}
