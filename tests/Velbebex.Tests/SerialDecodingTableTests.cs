/*
 * Tests the serial decoding table view model in the state the main window gives it after a decoder
 * is added. AddDecoder goes through the same steps a user would: it opens the editor, picks the
 * first channel, finishes and takes the one table. The tests then drive that table's child view
 * models for buffers, fields, export, font size, search, filters and lookup. They check rows,
 * columns and the temp file. Commands that would open a file dialog instead meet ChoosingDialogs,
 * which fills in this instance's temp path and runs the dialog's command.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class SerialDecodingTableTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file. A new one is made for each test, because
        /// xUnit builds a new instance of the class per test.
        /// </summary>
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<IDialogService>();
            File.Delete(path);
        }

        /// <summary>
        /// The file dialogs the commands open choose the test's file.
        /// </summary>
        private void ChooseFileInDialogs()
        {
            VelbebexIoC.Default.Register<IDialogService>().Factory(type => new ChoosingDialogs(path));
        }

        /// <summary>
        /// Internal so the view tests can register it with their own path. Show goes through
        /// ShowModal. Only file dialog view models are acted on, and any dialog reports OK.
        /// </summary>
        internal class ChoosingDialogs : IDialogService
        {
            private readonly string path;

            public ChoosingDialogs(string path) => this.path = path;

            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);

            public Result ShowModal(ViewModelBase viewModel)
            {
                if (viewModel is FileDialogViewModelBase file)
                {
                    file.FilePath = path;
                    // Running the dialog's Execute command makes the dialog act on the test's
                    // path, as a user confirming a file would.
                    file.Execute.Execute(null);
                }
                return Result.OK;
            }
        }

        private static SerialDecodingTableViewModel AddDecoder()
        {
            var main = new MainWindowViewModel();
            var editor = main.SerialDecoders.AddDecoder();
            // A chosen channel is what lets the editor finish; the editor tests expect CanFinish
            // to be false before it.
            editor.Configuration.DataSources[0].Channels[0].Select.Execute(null);
            main.SerialDecoders.Finish();
            return main.SerialDecoders.Tables.Single();
        }

        /// <summary>
        /// Single throws when no column, or more than one, has the name, so a renamed column fails
        /// the test at this point.
        /// </summary>
        private static int Column(SerialDecodingTableViewModel table, string name) => table.Columns.IndexOf(table.Columns.Single(c => c.Name == name));

        [Fact]
        public void RowsComeFromTheEngineForTheBuffersChosen()
        {
            var table = AddDecoder();

            // The default buffer choice gives 8 rows, one of them invalid; choosing all buffers
            // doubles that to 16.
            Assert.Equal(8, table.Rows.Length);
            Assert.Equal("0x47", table.Rows[0].Cells[Column(table, "Data")]);
            Assert.Single(table.Rows, r => !r.IsValid);

            table.ContentsViewModel.AllBuffersSelectionCommand.Execute(null);
            Assert.Equal(16, table.Rows.Length);
        }

        [Fact]
        public void FieldsShowOrHideTheirColumnsAndExportWritesTheShownOnes()
        {
            var table = AddDecoder();
            ChooseFileInDialogs();

            // Every field other than Data is switched off. The export then writes only the Data
            // header and its values, and Columns[0] is no longer enabled.
            foreach (var field in table.SerialDecodingFieldsViewModel.Fields.Where(f => f.Name != "Data"))
                field.ToggleEnabled.Execute(null);
            table.ExportDataViewModel.ExportCommand.Execute(null);

            Assert.False(table.Columns[0].Enabled);
            Assert.Equal(new[] { "Data", "0x47", "0x61" }, File.ReadAllLines(path).Take(3));
        }

        [Fact]
        public void FontSizeStopsAtTheEnds()
        {
            var table = AddDecoder();
            var size = table.TableFontSizeViewModel;

            // Two steps up reach Size42, which leaves FontUp unable to run while FontDown still
            // can.
            size.FontUp.Execute(null);
            size.FontUp.Execute(null);
            Assert.Equal(AvailableFontOptions.Size42, table.TableFontSize);
            Assert.False(size.FontUp.CanExecute(null));
            Assert.True(size.FontDown.CanExecute(null));
        }

        [Fact]
        public void SearchFindsRowsAndStepsRound()
        {
            var table = AddDecoder();
            var search = table.TableSearchViewModel;

            search.TableSearchColumnVm.Choose(Column(table, "Data"));
            search.SearchString = "0x72";
            // Three steps over the two matching rows 2 and 3 pass the last one, and the test
            // expects Position to be back at 2.
            search.SearchDown.Execute(null);
            search.SearchDown.Execute(null);
            search.SearchDown.Execute(null);

            Assert.Equal(new[] { 2, 3 }, table.SearchResults);
            Assert.Equal(2, search.Position);
        }

        [Fact]
        public void SearchOfATickColumnTakesTrueOrFalse()
        {
            var table = AddDecoder();
            var search = table.TableSearchViewModel;

            search.TableSearchColumnVm.Choose(Column(table, "Valid"));
            // Choosing the Valid column makes the search a true-or-false one. Asking for false
            // finds row 6, the single invalid row the first test counts.
            search.SetQueryToFalse.Execute(null);

            Assert.True(search.IsBoolColumn);
            Assert.True(search.QueryIsCross);
            Assert.Equal(new[] { 6 }, table.SearchResults);
        }

        [Fact]
        public void FiltersKeepTheRowsThatCompare()
        {
            var table = AddDecoder();
            var add = table.FilterAddViewModel;

            // Add can't run until a column and operator are chosen. Once Data contains "0x7" is
            // added, 2 of the 8 rows remain.
            Assert.False(add.Add.CanExecute(null));
            add.ColumnSetupViewModel.Choose(Column(table, "Data"));
            add.OperatorSetupViewModel.Choose(SerialDecodingTableFilterOperator.Contains);
            add.QuerySetupViewModel.Query = "0x7";
            add.Add.Execute(null);
            Assert.Equal(2, table.Rows.Length);

            var filter = table.FilterViewModel.Items.Single();
            filter.ColumnSetupViewModel.Choose(Column(table, "Packet"));
            filter.OperatorSetupViewModel.Choose(SerialDecodingTableFilterOperator.Greater);
            filter.QuerySetupViewModel.Query = "6";
            // Update replaces the filter's terms in place. Packet greater than 6 keeps packets 7
            // and 8, and the filter's name becomes "column : operator : query".
            filter.Update.Execute(null);
            Assert.Equal(new[] { "7", "8" }, table.Rows.Select(r => r.Cells[0]));
            Assert.Equal("Packet : Greater : 6", filter.Name);

            filter.Delete.Execute(null);
            Assert.Equal(8, table.Rows.Length);
        }

        [Fact]
        public void LookupShowsTheTemplatesTexts()
        {
            var table = AddDecoder();
            var lookup = table.SerialDecodingLookupViewModel;
            var data = Column(table, "Data");
            ChooseFileInDialogs();

            lookup.CreateTemplate.Execute(null);
            // The template made from the table has 6 lines. The file is then overwritten with a
            // two-entry template mapping data to text.
            Assert.Equal(6, File.ReadAllLines(path).Length);
            File.WriteAllLines(path, new[] { "0x47,G", "0x61,a" });
            lookup.LoadTemplate.Execute(null);
            Assert.True(lookup.LookupItemToggle.IsTemplateLoaded);
            // Data found in the template shows its text, and data absent from it, such as 0x72,
            // shows unchanged.
            Assert.Equal(new[] { "G", "a", "0x72" }, table.Rows.Take(3).Select(r => r.Cells[data]));

            lookup.LookupItemToggle.ToggleEnabled.Execute(null);
            Assert.Equal("0x47", table.Rows[0].Cells[data]);
            File.WriteAllText(path, "G,0x47");
            // With the columns swapped, loading is expected to fail and return false.
            Assert.False(lookup.LoadTemplateFrom(path));
        }

        [Fact]
        public void TheTableFormatWritesTheData()
        {
            var main = new MainWindowViewModel();
            var editor = main.SerialDecoders.AddDecoder();
            editor.Configuration.DataSources[0].Channels[0].Select.Execute(null);
            // The display type is set before Finish, so the table is built with it and 0x47 is
            // shown as the binary text 01000111.
            editor.Display.TableDisplayFormatViewModel.DisplayType = "Binary";
            main.SerialDecoders.Finish();
            var table = main.SerialDecoders.Tables.Single();

            Assert.Equal("01000111", table.Rows[0].Cells[Column(table, "Data")]);
        }
    }
}
