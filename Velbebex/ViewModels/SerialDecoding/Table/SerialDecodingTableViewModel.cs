/*
 * Builds the decoded-data table for one decoder and owns every control view model around it.
 * Refresh is the only path to new rows. It decodes all packets through the engine, turns each
 * packet into a row and keeps the rows that pass every filter. It then runs Search, which marks
 * matching rows and, when a backend store is registered, pushes the columns, rows and matches to
 * the backend for this decoder's id. The filter, lookup and search controls are given this table
 * and call back into Refresh or Search when their settings change. Contents changes also trigger
 * Refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// A decoder's table: the packets the engine decodes, one row each, through the filters and
    /// the lookup, with the rows the search finds; the rows go to the table backend of this
    /// table's id when one is registered.
    /// </summary>
    public class SerialDecodingTableViewModel : ViewModelBase
    {
        private readonly SerialDecoder decoder;
        private readonly SerialDecodingEngine engine;
        private readonly IDisposable contentsChanges;
        private AvailableFontOptions tableFontSize = AvailableFontOptions.Size28;
        /// <summary>
        /// Empty until the first Refresh at the end of the constructor.
        /// </summary>
        private ITableRow[] rows = new ITableRow[0];
        private int[] searchResults = new int[0];

        public SerialDecodingTableViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            this.decoder = decoder;
            this.engine = engine;
            // Columns are built before the controls, because the search and fields view models
            // read Columns when they are constructed.
            foreach (var field in engine.Fields)
                Columns.Add(new SerialDecodingTableColumnViewModel(field));
            ContentsViewModel = new SerialDecodingTableContentsViewModel(decoder);
            // Any property change on the contents settings decodes everything again.
            contentsChanges = ContentsViewModel.WhenPropertyChanged.Subscribe(_ => Refresh());
            TableFontSizeViewModel = new SerialDecodingTableFontSizeViewModel(this);
            SerialDecodingFieldsViewModel = new SerialDecodingFieldsViewModel(Columns);
            FilterViewModel = new SerialDecodingTableFilterViewModel(this);
            FilterAddViewModel = new SerialDecodingTableFilterAddViewModel(this, FilterViewModel);
            TableSearchViewModel = new SerialDecodingTableSearchViewModel(this);
            SerialDecodingLookupViewModel = new SerialDecodingLookupViewModel(this);
            ExportDataViewModel = new SerialDecodingExportDataViewModel(this);
            // This runs last because Refresh, ToRow and Search use the filter, lookup and search
            // view models made above.
            Refresh();
        }

        public Guid MemberId => decoder.Id;

        public string Name => decoder.Name;

        public ObservableCollection<SerialDecodingTableColumnViewModel> Columns { get; } = new ObservableCollection<SerialDecodingTableColumnViewModel>();

        public AvailableFontOptions TableFontSize
        {
            get => tableFontSize;
            set => SetProperty(ref tableFontSize, value);
        }

        public SerialDecodingTableContentsViewModel ContentsViewModel { get; }

        public SerialDecodingTableFontSizeViewModel TableFontSizeViewModel { get; }

        public SerialDecodingFieldsViewModel SerialDecodingFieldsViewModel { get; }

        public SerialDecodingTableFilterViewModel FilterViewModel { get; }

        public SerialDecodingTableFilterAddViewModel FilterAddViewModel { get; }

        public SerialDecodingTableSearchViewModel TableSearchViewModel { get; }

        public SerialDecodingLookupViewModel SerialDecodingLookupViewModel { get; }

        public SerialDecodingExportDataViewModel ExportDataViewModel { get; }

        /// <summary>
        /// The rows shown, after the filters.
        /// </summary>
        public ITableRow[] Rows
        {
            get => rows;
            private set => SetProperty(ref rows, value);
        }

        /// <summary>
        /// The data byte of each row shown.
        /// </summary>
        public byte[] Data { get; private set; } = new byte[0];

        /// <summary>
        /// The indexes of the rows the search finds.
        /// </summary>
        public int[] SearchResults
        {
            get => searchResults;
            private set => SetProperty(ref searchResults, value);
        }

        /// <summary>
        /// The table backend of this table, when the program has a store of them.
        /// </summary>
        public ITableBackend Backend => VelbebexIoC.Default.IsRegistered<ITableBackendStore>()
            ? VelbebexIoC.Default.Resolve<ITableBackendStore>(VelbebexIoC.DefaultInstanceName).GetOrCreateTableBackend(MemberId)
            : null;

        /// <summary>
        /// Decodes again and shows the rows that pass every filter.
        /// </summary>
        public void Refresh()
        {
            // Each packet stays paired with its row so the kept bytes and rows line up. With no
            // filters, All is true and every packet stays.
            var shown = engine.Decode(decoder)
                .Select(packet => (packet, row: ToRow(packet)))
                .Where(p => FilterViewModel.Items.All(filter => filter.Accepts(p.row)))
                .ToArray();
            // Data[i] is the byte behind Rows[i]; the lookup's template writer reads Data.
            Data = shown.Select(p => p.packet.Data).ToArray();
            Rows = shown.Select(p => p.row).ToArray();
            // Search indexes into the new Rows, so it must come after the assignment.
            Search();
        }

        /// <summary>
        /// Finds the rows the search asks for and gives the rows and finds to the backend.
        /// </summary>
        public void Search()
        {
            // Example: if shown rows 2 and 5 match, SearchResults is [2, 5]. An empty search value
            // or no chosen column gives an empty array.
            SearchResults = Enumerable.Range(0, Rows.Length).Where(i => TableSearchViewModel.Matches(Rows[i])).ToArray();
            // Backend resolves the store again on every read, so it is read once here.
            var backend = Backend;
            if (backend == null)
                return;
            backend.UpdateColumns(Columns);
            backend.UpdateRows(Rows, SearchResults);
        }

        private ITableRow ToRow(SerialPacket packet)
        {
            // The lookup text, when the template is on and has an entry for the byte, replaces the
            // formatted byte. IsValid becomes "True" or "False", the same texts the tick and cross
            // search values use.
            var cells = new List<string>
            {
                packet.Number.ToString(CultureInfo.CurrentCulture),
                packet.Buffer.ToString(CultureInfo.CurrentCulture),
                new EngineeringNumber(packet.StartTime, EngineeringUnit.Empty).ToResourceString(3, false),
                new EngineeringNumber(packet.EndTime, EngineeringUnit.Empty).ToResourceString(3, false),
                SerialDecodingLookupViewModel.Lookup(packet.Data) ?? Format(packet.Data, decoder.TableFormat),
                packet.IsValid.ToString(),
            };
            return new SerialDecodingTableRow(cells.ToArray(), packet.IsValid);
        }

        /// <summary>
        /// A byte written as the display type says.
        /// </summary>
        public static string Format(byte data, ByteDisplayType format)
        {
            switch (format)
            {
                // Example: 5 gives "00000101".
                case ByteDisplayType.Binary: return Convert.ToString(data, 2).PadLeft(8, '0');
                case ByteDisplayType.Decimal: return data.ToString(CultureInfo.InvariantCulture);
                // Printable ASCII, 0x20 to 0x7E, shows as the character itself; 0x0A shows as
                // \x0A.
                case ByteDisplayType.Ascii: return data >= 0x20 && data < 0x7F ? ((char)data).ToString() : "\\x" + data.ToString("X2");
                // Hex, and any other display type: 65 gives "0x41".
                default: return "0x" + data.ToString("X2");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscription ends first so that contents changes no longer reach Refresh
                // while the parts below are disposed.
                contentsChanges.Dispose();
                ContentsViewModel.Dispose();
                TableFontSizeViewModel.Dispose();
                SerialDecodingFieldsViewModel.Dispose();
                FilterViewModel.Dispose();
                FilterAddViewModel.Dispose();
                TableSearchViewModel.Dispose();
                SerialDecodingLookupViewModel.Dispose();
                ExportDataViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
