/*
 * Offers the filter operators as a pick list that starts on the first one, Equal, and converts
 * between the picked item and the enum value. Choose uses the operator's number as a list
 * position. This works because the list is built from the enum's names, whose default values run 0
 * to 4.
 */
using System;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// A filter's operator chosen from a list of the operators.
    /// </summary>
    public class SerialDecodingTableFilterOperatorSetupViewModel : AutoCompleteListBoxViewModelBase
    {
        public SerialDecodingTableFilterOperatorSetupViewModel()
        {
            foreach (var name in Enum.GetNames(typeof(SerialDecodingTableFilterOperator)))
                ItemSource.Add(new AutoCompleteListBoxListItem(name));
            SelectedItem = ItemSource[0];
        }

        public SerialDecodingTableFilterOperator? Operator => SelectedItem == null ? null : Enum.Parse<SerialDecodingTableFilterOperator>(SelectedItem.Name);

        /// <summary>
        /// Null clears the pick, which also makes Operator null.
        /// </summary>
        public void Choose(SerialDecodingTableFilterOperator? op) => SelectedItem = op == null ? null : ItemSource[(int)op];
    }
}
