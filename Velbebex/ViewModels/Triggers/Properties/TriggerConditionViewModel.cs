/*
 * Offers every PulseWidthType name as a string choice and maps the picked string back to the enum
 * on Model.Condition. IsAvailable follows the model's HasCondition.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// How the pulse types compare a pulse's width with the pulse times, picked from
    /// <see cref="PulseWidthType"/>.
    /// </summary>
    public class TriggerConditionViewModel : TriggerPropertyViewModelBase
    {
        public TriggerConditionViewModel(TriggerModel model)
            : base(model)
        {
            AvailableConditionCollection = new ObservableCollection<string>(TriggerModel.Names<PulseWidthType>());
        }

        public string CurrentCondition
        {
            get => Model.Condition.ToString();
            set
            {
                // A string that does not parse as a PulseWidthType is ignored, and Condition keeps
                // its value. The match is case-sensitive.
                if (Enum.TryParse(value, out PulseWidthType condition))
                    Model.Condition = condition;
            }
        }

        public ObservableCollection<string> AvailableConditionCollection { get; }

        public override bool IsAvailable => Model.HasCondition;
    }
}
