using System.IO;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.File;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>
    /// Exports the table as shown: the shown columns of the shown rows, comma separated, under a
    /// line of column names, to the file the export dialog is given.
    /// </summary>
    public class SerialDecodingExportDataViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableViewModel table;

        public SerialDecodingExportDataViewModel(SerialDecodingTableViewModel table)
        {
            this.table = table;
            ExportCommand = new ActionCommand(() => VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new ExportFileDialogViewModel(ExportTo, SaveFilters.All, null)));
        }

        public ICommand ExportCommand { get; }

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
