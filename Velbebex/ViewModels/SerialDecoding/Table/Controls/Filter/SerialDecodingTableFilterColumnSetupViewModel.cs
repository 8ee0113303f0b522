/*
 * Lists the columns' names in order and maps the chosen item back to its column by position, so
 * item i stands for columns[i]. Choose does the reverse, from an index to an item.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// A column of the table chosen from a list of the columns' names.
    /// </summary>
    public class SerialDecodingTableFilterColumnSetupViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly IReadOnlyList<SerialDecodingTableColumnViewModel> columns;

        public SerialDecodingTableFilterColumnSetupViewModel(IReadOnlyList<SerialDecodingTableColumnViewModel> columns)
        {
            this.columns = columns;
            foreach (var column in columns)
                ItemSource.Add(new AutoCompleteListBoxListItem(column.Name));
        }

        /// <summary>
        /// Overridden so that each selection also announces Column. ColumnIndex is not announced
        /// here.
        /// </summary>
        public override AutoCompleteListBoxListItem SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;
                RaisePropertyChanged(nameof(Column));
            }
        }

        /// <summary>
        /// The index of the column chosen, or -1.
        /// </summary>
        public int ColumnIndex => SelectedItem == null ? -1 : ItemSource.IndexOf(SelectedItem);

        /// <summary>
        /// ColumnIndex comes from IndexOf, so an item not in the list gives -1 and a null Column.
        /// </summary>
        public SerialDecodingTableColumnViewModel Column => ColumnIndex < 0 ? null : columns[ColumnIndex];

        /// <summary>
        /// A negative index clears the choice, and an index past the end throws from the
        /// collection's indexer.
        /// </summary>
        public void Choose(int columnIndex) => SelectedItem = columnIndex < 0 ? null : ItemSource[columnIndex];
    }
}
