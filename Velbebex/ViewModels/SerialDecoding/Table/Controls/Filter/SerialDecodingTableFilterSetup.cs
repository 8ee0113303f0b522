/*
 * Base for filter editors: it builds the column, operator and value pickers over the given columns
 * and disposes them together. The value picker is handed the column picker so it can follow the
 * column choice, so the column picker has to be built first. IsComplete does not check the value,
 * so an empty value still makes a filter.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// A filter being set: the column, the operator and the value.
    /// </summary>
    public abstract class SerialDecodingTableFilterSetup : ViewModelBase
    {
        protected SerialDecodingTableFilterSetup(IReadOnlyList<SerialDecodingTableColumnViewModel> columns)
        {
            ColumnSetupViewModel = new SerialDecodingTableFilterColumnSetupViewModel(columns);
            OperatorSetupViewModel = new SerialDecodingTableFilterOperatorSetupViewModel();
            QuerySetupViewModel = new SerialDecodingTableFilterQuerySetupViewModel(ColumnSetupViewModel);
        }

        public SerialDecodingTableFilterColumnSetupViewModel ColumnSetupViewModel { get; }

        public SerialDecodingTableFilterOperatorSetupViewModel OperatorSetupViewModel { get; }

        public SerialDecodingTableFilterQuerySetupViewModel QuerySetupViewModel { get; }

        /// <summary>
        /// Whether the setup makes a filter: a column and an operator are chosen.
        /// </summary>
        protected bool IsComplete => ColumnSetupViewModel.Column != null && OperatorSetupViewModel.Operator != null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The value picker is disposed first so it drops its subscription before the
                // column picker it watches is disposed.
                QuerySetupViewModel.Dispose();
                ColumnSetupViewModel.Dispose();
                OperatorSetupViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
