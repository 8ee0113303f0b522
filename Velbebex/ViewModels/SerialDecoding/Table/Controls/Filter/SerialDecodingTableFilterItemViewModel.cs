/*
 * Holds one table filter and decides, row by row, whether each row stays. The constructor fills
 * the inherited column, operator and value pickers and applies the same values at once, so the
 * filter works before anyone edits it. Edits to the pickers change nothing until Update runs.
 * Update copies them into the private fields only when a column and an operator are chosen, then
 * has the table decode and filter again. Accepts reads only those fields, never the pickers.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// A filter of the table: the rows it keeps are those whose cell in its column compares with
    /// its value as its operator says. Its setup can be changed and applied with Update.
    /// </summary>
    public class SerialDecodingTableFilterItemViewModel : SerialDecodingTableFilterSetup
    {
        private int column;
        private SerialDecodingTableFilterOperator op;
        private string query;

        /// <summary>
        /// delete receives this item when Delete runs; the filter list passes its own remove method
        /// here.
        /// </summary>
        public SerialDecodingTableFilterItemViewModel(SerialDecodingTableViewModel table, int column, SerialDecodingTableFilterOperator op, string query, Action<SerialDecodingTableFilterItemViewModel> delete)
            : base(table.Columns)
        {
            ColumnSetupViewModel.Choose(column);
            OperatorSetupViewModel.Choose(op);
            QuerySetupViewModel.Query = query;
            Delete = new ActionCommand(() => delete(this));
            Update = new ActionCommand(() =>
            {
                // With no column or operator chosen, the last applied settings stay, but the table
                // is still refreshed.
                if (IsComplete)
                    Apply(table, ColumnSetupViewModel.ColumnIndex, OperatorSetupViewModel.Operator.Value, QuerySetupViewModel.Query);
                table.Refresh();
            });
            Apply(table, column, op, query);
        }

        public string Name { get; private set; }

        public ICommand Delete { get; }

        public ICommand Update { get; }

        public bool Accepts(ITableRow row)
        {
            var cell = row.Cells[column];
            switch (op)
            {
                case SerialDecodingTableFilterOperator.Equal: return Compare(cell, query) == 0;
                case SerialDecodingTableFilterOperator.NotEqual: return Compare(cell, query) != 0;
                case SerialDecodingTableFilterOperator.Contains: return cell.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case SerialDecodingTableFilterOperator.Greater: return Compare(cell, query) > 0;
                // Less, and any other operator value, ends up here.
                default: return Compare(cell, query) < 0;
            }
        }

        /// <summary>
        /// Numbers compare by value, other text alphabetically.
        /// </summary>
        private static int Compare(string cell, string value)
        {
            // Example: cell "10" against value "9" parses both, so 10 > 9 and Greater keeps the
            // row, although as text "10" sorts before "9". If either side fails to parse, both are
            // compared as text, ignoring case.
            return double.TryParse(cell, NumberStyles.Float, CultureInfo.CurrentCulture, out var a) && double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var b)
                ? a.CompareTo(b)
                : string.Compare(cell, value, StringComparison.CurrentCultureIgnoreCase);
        }

        private void Apply(SerialDecodingTableViewModel table, int column, SerialDecodingTableFilterOperator op, string query)
        {
            this.column = column;
            this.op = op;
            this.query = query;
            // Gives, for example, "Data : Greater : 9" for a column named Data. The change is
            // raised by hand because the Name setter is a plain auto-property.
            Name = table.Columns[column].Name + " : " + op + " : " + query;
            RaisePropertyChanged(nameof(Name));
        }
    }
}
