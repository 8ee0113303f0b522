/*
 * Adds a filter to the table's filters from the three setup parts of the base class: the chosen
 * column's index, the operator and the query. Add can run only while IsComplete holds.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// Sets up a new filter and adds it to the table's filters.
    /// </summary>
    public class SerialDecodingTableFilterAddViewModel : SerialDecodingTableFilterSetup
    {
        private readonly IDisposable columnChanges;

        public SerialDecodingTableFilterAddViewModel(SerialDecodingTableViewModel table, SerialDecodingTableFilterViewModel filters)
            : base(table.Columns)
        {
            Add = new ActionCommand(() => filters.Add(ColumnSetupViewModel.ColumnIndex, OperatorSetupViewModel.Operator.Value, QuerySetupViewModel.Query), () => IsComplete);
            // Only changes to the column setup re-query Add's can-execute, so changes to the
            // operator or the query raise nothing here.
            columnChanges = ColumnSetupViewModel.WhenPropertyChanged.Subscribe(_ => ((ActionCommand)Add).RaiseCanExecuteChanged());
        }

        public ICommand Add { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                columnChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
