/*
 * Builds one choice item for each engine source when constructed and keeps their selection in line
 * with the model's Source setting. When a "Source" change arrives, every item refreshes its
 * IsSelected before the base handler invalidates bindings and command states. Subclasses supply
 * when the picker is available.
 */
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The trigger's source, picked from the device's inputs.
    /// </summary>
    public abstract class TriggerSourceViewModelBase : TriggerPropertyViewModelBase
    {
        protected TriggerSourceViewModelBase(TriggerModel model)
            : base(model)
        {
            TriggerSources = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();
            foreach (var source in model.Engine.Sources)
                TriggerSources.Add(new TriggerSourceItemViewModel(model, source));
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> TriggerSources { get; }

        protected override void OnModelChanged(string setting)
        {
            if (setting == "Source")
            {
                // The explicit cast relies on the constructor adding only
                // TriggerSourceItemViewModel items. Any other kind placed in TriggerSources would
                // make this loop throw.
                foreach (TriggerSourceItemViewModel item in TriggerSources)
                    item.Refresh();
            }
            base.OnModelChanged(setting);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The items are disposed before the base class unsubscribes this view model from
                // the model.
                foreach (var item in TriggerSources)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
