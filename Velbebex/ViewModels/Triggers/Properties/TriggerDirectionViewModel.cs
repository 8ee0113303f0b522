/*
 * Keeps AvailableDirectionCollection equal to the directions TriggerModel.Directions gives for the
 * current trigger type, rebuilding it when the model reports a Type change. It maps the picked
 * string back to ReactiveTriggerThresholdDirection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The direction the signal crosses the threshold, picked from those the trigger type offers.
    /// </summary>
    public class TriggerDirectionViewModel : TriggerPropertyViewModelBase
    {
        public TriggerDirectionViewModel(TriggerModel model)
            : base(model)
        {
            AvailableDirectionCollection = new ObservableCollection<string>();
            LoadDirections();
        }

        public string CurrentDirection
        {
            get => Model.Direction.ToString();
            set
            {
                // Both checks are needed. TryParse alone would accept a direction the current type
                // does not offer, so the name must also be in the list.
                if (Enum.TryParse(value, out ReactiveTriggerThresholdDirection direction) && AvailableDirectionCollection.Contains(value))
                    Model.Direction = direction;
            }
        }

        public ObservableCollection<string> AvailableDirectionCollection { get; }

        public TriggerType CurrentTriggerType => Model.Type;

        protected override void OnModelChanged(string setting)
        {
            // The offered directions depend only on Model.Type, so any other setting skips the
            // reload.
            if (setting == "Type")
                LoadDirections();
            base.OnModelChanged(setting);
        }

        private void LoadDirections()
        {
            var names = TriggerModel.Directions(Model.Type).Select(d => d.ToString()).ToArray();
            // When the names already match in order, the collection is left untouched and raises
            // no Reset or Add notifications.
            if (names.SequenceEqual(AvailableDirectionCollection))
                return;
            // Otherwise the collection is cleared and refilled in place, keeping the same instance
            // the view binds to.
            AvailableDirectionCollection.Clear();
            foreach (var name in names)
                AvailableDirectionCollection.Add(name);
        }
    }
}
