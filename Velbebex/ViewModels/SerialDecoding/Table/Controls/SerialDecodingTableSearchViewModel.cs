using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>
    /// Searches a column of the table for the text typed, or for true or false in a column of
    /// ticks and crosses, and steps through the rows found.
    /// </summary>
    public class SerialDecodingTableSearchViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableViewModel table;
        private readonly IDisposable changes;
        private int position = -1;

        public SerialDecodingTableSearchViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
            TableSearchColumnVm = new SerialDecodingTableFilterColumnSetupViewModel(table.Columns);
            Query = new SerialDecodingTableFilterQuerySetupViewModel(TableSearchColumnVm);
            SetQueryToTrue = Query.SetQueryToTrue;
            SetQueryToFalse = Query.SetQueryToFalse;
            SearchUp = new ActionCommand(() => Step(true), () => table.SearchResults.Length > 0);
            SearchDown = new ActionCommand(() => Step(false), () => table.SearchResults.Length > 0);
            changes = Query.WhenPropertyChanged.Subscribe(name =>
            {
                RaisePropertyChanged(name == nameof(SerialDecodingTableFilterQuerySetupViewModel.Query) ? nameof(SearchString) : name);
                if (name == nameof(SerialDecodingTableFilterQuerySetupViewModel.Query) || name == nameof(SerialDecodingTableFilterQuerySetupViewModel.IsMultiStateVisible))
                    Search();
            });
        }

        public SerialDecodingTableFilterColumnSetupViewModel TableSearchColumnVm { get; }

        private SerialDecodingTableFilterQuerySetupViewModel Query { get; }

        public string SearchString
        {
            get => Query.Query;
            set => Query.Query = value;
        }

        public bool IsBoolColumn => Query.IsMultiStateVisible;

        public bool QueryIsTick => Query.QueryIsTick;

        public bool QueryIsCross => Query.QueryIsCross;

        public ICommand SetQueryToTrue { get; }

        public ICommand SetQueryToFalse { get; }

        public ICommand SearchUp { get; }

        public ICommand SearchDown { get; }

        /// <summary>
        /// The row found at the current step, or -1.
        /// </summary>
        public int Position => position;

        /// <summary>
        /// Whether a row is one the search looks for: a row whose cell in the chosen column holds
        /// the text typed, or is the true or false asked for.
        /// </summary>
        public bool Matches(ITableRow row)
        {
            var column = TableSearchColumnVm.ColumnIndex;
            if (column < 0 || SearchString.Length == 0)
                return false;
            var cell = row.Cells[column];
            return IsBoolColumn ? cell == SearchString : cell.IndexOf(SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private void Search()
        {
            position = -1;
            table.Search();
            ((ActionCommand)SearchUp).RaiseCanExecuteChanged();
            ((ActionCommand)SearchDown).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Moves to the next row found, or back to the one before, going round at the ends.
        /// </summary>
        private void Step(bool backwards)
        {
            var found = table.SearchResults;
            var index = Array.IndexOf(found, position);
            index = index < 0 ? (backwards ? found.Length - 1 : 0) : (index + (backwards ? found.Length - 1 : 1)) % found.Length;
            position = found[index];
            RaisePropertyChanged(nameof(Position));
            table.Backend?.NavigateSearchResult(backwards);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                changes.Dispose();
                Query.Dispose();
                TableSearchColumnVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
