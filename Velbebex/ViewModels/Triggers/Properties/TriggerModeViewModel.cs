/*
 * Lists every TriggerMode name for the view and writes a picked name back to Model.Mode as the
 * enum. Unlike the condition and direction, it reports itself always available.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// The trigger mode, picked from the modes of <see cref="TriggerMode"/>.
    /// </summary>
    public class TriggerModeViewModel : TriggerPropertyViewModelBase
    {
        public TriggerModeViewModel(TriggerModel model)
            : base(model)
        {
            AvailableModeCollection = new ObservableCollection<string>(TriggerModel.Names<TriggerMode>());
        }

        public string CurrentMode
        {
            get => Model.Mode.ToString();
            set
            {
                // A string that does not parse as a TriggerMode is ignored, and Mode keeps its
                // value. The match is case-sensitive.
                if (Enum.TryParse(value, out TriggerMode mode))
                    Model.Mode = mode;
            }
        }

        public ObservableCollection<string> AvailableModeCollection { get; }

        public override bool IsAvailable => true;
    }
}
