/*
 * Lists an option's choices in the auto-complete list box and keeps the selection and Option.Value
 * in step; the value is the chosen item's position in the list.
 */
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// The choices of an option as a list; choosing one sets the option to it.
    /// </summary>
    public class LongEnumAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly SerialOption option;

        public LongEnumAutoCompleteListBoxViewModel(SerialOption option)
        {
            this.option = option;
            foreach (var choice in option.Choices)
                ItemSource.Add(new AutoCompleteListBoxListItem(choice));
            // Sets the base property directly, so the first selection comes from the stored index
            // without being written back; the stored value must be a valid index into the choices.
            base.SelectedItem = ItemSource[(int)option.Value];
        }

        public override AutoCompleteListBoxListItem SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                // Null, or an item not in this list, is ignored, and the selection and the option
                // stay as they were.
                if (value == null || !ItemSource.Contains(value))
                    return;
                base.SelectedItem = value;
                // Items are added in the order of the choices, so picking the third choice stores
                // 2.
                option.Value = ItemSource.IndexOf(value);
            }
        }
    }
}
