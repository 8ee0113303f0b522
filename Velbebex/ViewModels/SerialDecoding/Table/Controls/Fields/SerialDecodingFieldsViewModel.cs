/*
 * Builds one toggle item per column, in the order the sequence yields them, once at construction,
 * so columns added later get no item. This object owns the items and disposes each one when
 * disposed, which ends each item's subscription to its column.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    /// The table's fields, each a toggle of its column.
    /// </summary>
    public class SerialDecodingFieldsViewModel : ViewModelBase
    {
        public SerialDecodingFieldsViewModel(IEnumerable<SerialDecodingTableColumnViewModel> columns)
        {
            foreach (var column in columns)
                Fields.Add(new SerialDecodingFieldItemViewModel(column));
        }

        public ObservableCollection<SerialDecodingFieldItemViewModel> Fields { get; } = new ObservableCollection<SerialDecodingFieldItemViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var field in Fields)
                    field.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
