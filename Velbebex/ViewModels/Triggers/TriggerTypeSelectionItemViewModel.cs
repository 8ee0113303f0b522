using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// One trigger type in the window of types; choosing it makes it the trigger's type.
    /// </summary>
    public class TriggerTypeSelectionItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly TriggerModel model;
        private readonly TriggerType type;

        public TriggerTypeSelectionItemViewModel(TriggerModel model, TriggerType type)
            : base(type.ToString())
        {
            this.model = model;
            this.type = type;
            IsSelected = model.Type == type;
            model.Changed += OnModelChanged;
        }

        protected override void OnSelect()
        {
            model.Type = type;
            // Told again when the type was the trigger's already, so that choice is known too.
            RaisePropertyChanged(nameof(IsSelected));
        }

        private void OnModelChanged(string setting)
        {
            IsSelected = model.Type == type;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
