/*
 * Lists every TriggerType except None as a choice item, all tied to the same model. Choosing an
 * item sets the type, and each item's own Changed handler then updates its selection. The items
 * subscribe to the model themselves, so this view model disposes each one along with itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// The window of trigger types: one item for each type that triggers, the current one
    /// selected.
    /// </summary>
    public class TriggerTypeSelectionOptionViewModel : TriggerPropertyViewModelBase
    {
        public TriggerTypeSelectionOptionViewModel(TriggerModel model)
            : base(model)
        {
            // Enum.GetValues returns the types in order of their values, which sets the order of
            // the window's list.
            AvailableTypeCollection = new ObservableCollection<TriggerTypeSelectionItemViewModel>(
                Enum.GetValues(typeof(TriggerType)).Cast<TriggerType>()
                    .Where(type => type != TriggerType.None)
                    .Select(type => new TriggerTypeSelectionItemViewModel(model, type)));
        }

        public ObservableCollection<TriggerTypeSelectionItemViewModel> AvailableTypeCollection { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in AvailableTypeCollection)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
