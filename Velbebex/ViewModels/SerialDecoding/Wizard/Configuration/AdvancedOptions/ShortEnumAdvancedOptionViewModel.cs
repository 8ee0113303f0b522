/*
 * Offers an option's few choices as strings and maps the chosen string to its index, which is what
 * Option.Value stores.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// An option with a few choices, all shown at once.
    /// </summary>
    public class ShortEnumAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public ShortEnumAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            EnumChoices = new ObservableCollection<string>(option.Choices);
        }

        public ObservableCollection<string> EnumChoices { get; }

        public string SelectedValue
        {
            // Reads the choice at the stored index, so the value must lie within the choices.
            get => Option.Choices[(int)Option.Value];
            set
            {
                var index = EnumChoices.IndexOf(value);
                // Unknown strings and the choice already stored are ignored; if two choices have
                // the same text, IndexOf picks the first.
                if (index < 0 || index == (int)Option.Value)
                    return;
                Option.Value = index;
                RaisePropertyChanged();
            }
        }
    }
}
