/*
 * Owns the table's list of filters. Each new item gets Remove as its delete callback, so the
 * item's Delete command takes it out of this list. Adding or removing an item makes the table
 * decode again, and Refresh keeps only the rows that every item in Items accepts.
 */
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// The table's filters; adding or deleting one shows the rows again.
    /// </summary>
    public class SerialDecodingTableFilterViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableViewModel table;

        public SerialDecodingTableFilterViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
        }

        public ObservableCollection<SerialDecodingTableFilterItemViewModel> Items { get; } = new ObservableCollection<SerialDecodingTableFilterItemViewModel>();

        public SerialDecodingTableFilterItemViewModel Add(int column, SerialDecodingTableFilterOperator op, string query)
        {
            var item = new SerialDecodingTableFilterItemViewModel(table, column, op, query, Remove);
            Items.Add(item);
            // The item is already in Items here, which matters because Refresh reads Items.
            table.Refresh();
            return item;
        }

        private void Remove(SerialDecodingTableFilterItemViewModel item)
        {
            // A second delete of the same item finds nothing and stops here, so each item is
            // disposed once.
            if (!Items.Remove(item))
                return;
            item.Dispose();
            table.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in Items)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
