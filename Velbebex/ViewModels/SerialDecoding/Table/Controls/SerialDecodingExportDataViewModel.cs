using System.IO;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>
    /// Exports the table as shown: the shown columns of the shown rows, comma separated, under a
    /// line of column names.
    /// </summary>
    public class SerialDecodingExportDataViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableViewModel table;

        public SerialDecodingExportDataViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
        }

        public bool ExportTo(string path)
        {
            var shown = Enumerable.Range(0, table.Columns.Count).Where(i => table.Columns[i].Enabled).ToArray();
            var lines = new[] { string.Join(",", shown.Select(i => Quote(table.Columns[i].Name))) }
                .Concat(table.Rows.Select(row => string.Join(",", shown.Select(i => Quote(row.Cells[i])))));
            File.WriteAllLines(path, lines);
            return true;
        }

        private static string Quote(string cell)
        {
            return cell.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"";
        }
    }
}
