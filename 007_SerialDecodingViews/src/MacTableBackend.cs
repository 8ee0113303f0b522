using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Helpers.Reactive.Options;
using Velbebex.Interfaces.Reactive.Options;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Extensions;

namespace SerialDecodingViews
{
    /// <summary>
    /// Abstraction of the table-like view to the data that is being displayed.
    /// See <see cref="ITableBackend"/> for more details.
    /// </summary>
    public class MacTableBackend : ITableBackend, IDisposable
    {
        /// <summary>
        /// Synchronizer that is used for the searching and selection updates in order
        /// to provide a smooth visual experience. This synchronizer is referencing the
        /// main thread of the application, which is required as all the UI updates
        /// must be performed in the main application thread.
        /// </summary>
        /// <remarks>The instance is obtained from the Default IoC of the application.</remarks>
        private static readonly ISynchronizer Sync =
            VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        #region Private Fields

        /// <summary>
        /// Holder for the search results as a collection of row indexes in the <see cref="NSTableView"/> table.
        /// </summary>
        /// <seealso cref="UpdateSearchResults"/>
        private int[] _searchResults = new int[0];

        /// <summary>
        /// Holder for the search results position index, so the UI could indicate with which search result
        /// it currently operates with.
        /// </summary>
        /// <remarks>
        /// `NULL` indicates none and must always be set accordingly on search results collection update.
        /// </remarks>
        private int? _searchResultPositionIndex = null;

        /// <summary>
        /// Holder for the wrapper of the <see cref="TableView"/> itself.
        /// </summary>
        private TableViewWrapper _dataSource;

        /// <summary>
        /// Holder for the text alignments of the columns.
        /// </summary>
        private TextAlignment[] _textAlignments = new TextAlignment[0];

        /// <summary>
        /// Identifier of the table backend.
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// Sender of the requests to the table.
        /// </summary>
        private readonly ITableRequestsSender _requestsSender = new TableRequestsSender();

        /// <summary>
        /// Option that represents the ability to navigate the search results.
        /// </summary>
        private readonly IValueOption<bool> _canNavigateSearchResult = new ValueOption<bool>(false);

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialDecodingViews.MacTableBackend"/> class.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public MacTableBackend(Guid id)
        {
            // The identifier is fixed for the lifetime of the backend and returned unchanged by
            // Id.
            _id = id;
        }

        #endregion Constructors

        /// <summary>
        /// Gets the text alignments of the columns in the specified order.
        /// </summary>
        public TextAlignment[] ColumnAlignments
        {
            // Alignments follow the order of the columns last passed to UpdateColumns. Before the
            // first call this is an empty array, never null.
            get { return _textAlignments; }
            // This is set only from UpdateColumnViews on the main thread. The array is replaced
            // rather than modified, so a reader holding the previous array keeps a consistent set.
            private set { _textAlignments = value; }
        }

        #region ITableBackend Implementation

        public Guid Id
        {
            // This is the value given to the constructor.
            get { return this._id; }
        }

        public ITableRequestsSender RequestsSender
        {
            // The same sender instance is used for the whole lifetime of the backend.
            get { return this._requestsSender; }
        }

        /// <summary>
        /// This is false initially. UpdateSearchResults sets it to true only when there is more
        /// than one hit, and OnSelectedRowChanged adjusts it when there is exactly one.
        /// </summary>
        public IValueOption<bool> CanNavigateSearchResults
        {
            // This returns the same option instance every time, so subscribers keep receiving
            // updates after it changes.
            get { return this._canNavigateSearchResult; }
        }

        /// <summary>
        /// Blocks until the main thread has moved the selection. With search hits on rows 3, 8 and
        /// 12 and row 3 selected, forward goes to row 8 and a forward step from row 12 wraps to row
        /// 3. If the user has selected row 10, forward picks the first hit at or after it (row 12)
        /// and backward picks the last hit at or before it (row 8). That nearer hit is chosen
        /// without stepping past it.
        /// </summary>
        public void NavigateSearchResult(bool backwards)
        {
            // NOTE: Synchronizer should make sure this code is executed within the main application thread.

            Sync.ExecuteOnMainThreadBlocking(() =>
            {
                // Navigate to the search result by the calculated index.
                this.NavigateToSearchResult(backwards);
            });
        }
        

        /// <summary>
        /// Gets the <see cref="TableViewWrapper"/> that holds the table view and its rows.
        /// </summary>
        public TableViewWrapper TableWrapper
        {
            // The wrapper is created lazily on the main thread. The call blocks, so the field is
            // assigned before it is read below. Every member that touches TableView or Rows goes
            // through here and can trigger that creation.
            get
            {
                // Check whether the wrapper does not yet exist.
                if (this._dataSource == null)
                {
                    // Create the wrapper on the main application thread.
                    Sync.ExecuteOnMainThreadBlocking(this.CreateTableWrapper);
                }

                // Return the created wrapper.
                return this._dataSource;
            }
        }

        /// <summary>
        /// This only acts when there is exactly one search hit. Navigating is offered only while
        /// the selection is away from that row, since navigating then just reselects it. With no
        /// position index yet, the single hit at index 0 is compared. With zero or several hits the
        /// option is left as UpdateSearchResults set it.
        /// </summary>
        public void OnSelectedRowChanged(nint row)
        {
            // Check whether the number of search results is primitive.
            if (this._searchResults.Length == 1)
                // Update the state variable's value.
                this.CanNavigateSearchResults.CurrentValue = row
                                                             != this._searchResults[this._searchResultPositionIndex ?? 0];
        }

        /// <summary>
        /// Only the alignments are stored. Nothing is reloaded, so the new alignments are seen when
        /// the view next asks for them, for example after UpdateRows.
        /// </summary>
        public void UpdateColumns(IEnumerable<ITableColumn> columnsCollection)
        {
            // NOTE: Synchronizer should make sure this code is executed within the main application thread.

            Sync.ExecuteOnMainThreadBlocking(() =>
            {
                // Perform the visualization changes.
                UpdateColumnViews(columnsCollection);
            });
        }

        /// <summary>
        /// Rows are replaced and reloaded before the search results are stored. This is because
        /// storing them immediately selects and scrolls to the first hit, and the hit indexes refer
        /// to rows of the new data. The call blocks, so the view is updated when it returns.
        /// </summary>
        public void UpdateRows(ITableRow[] rowsCollection, int[] searchResults)
        {
            // NOTE: Synchronizer should make sure this code is executed within the main application thread.

            Sync.ExecuteOnMainThreadBlocking(() =>
            {
                // Perform the data rows update.
                this.UpdateRowData(rowsCollection);
                // Perform the search results update.
                this.UpdateSearchResults(searchResults);
            });
        }

        /// <summary>
        /// Rows are matched by reference equality through Array.IndexOf. A row not in the current
        /// rows is ignored and leaves the selection unchanged. The search position is not changed
        /// here. Navigation notices the moved selection on its next step and starts from the
        /// nearest hit.
        /// </summary>
        public void SelectAndScrollToItem(ITableRow row)
        {
            // NOTE: Synchronizer should make sure this code is executed within the main application thread.

            Sync.ExecuteOnMainThreadBlocking(() =>
            {
                // Get the index of the required row.
                var index = Array.IndexOf(this.Rows, row);
                // Check whether the row is not present.
                if (index < 0)
                    return;

                // Select the required row.
                this.TableView.SelectRow(index, false);

                // Scroll to the selected item.
                this.TableView.ScrollRowToVisible(index);
            });
        }

        #endregion ITableBackend Implementation

        #region Private Methods

        /// <summary>
        /// Updates the column views.
        /// </summary>
        /// <param name="columnsCollection">Collection with the columns to handle.</param>
        /// <remarks>Must be executed in the main application thread.</remarks>
        private void UpdateColumnViews(IEnumerable<ITableColumn> columnsCollection)
        {
            // Store the required text alignments.
            this.ColumnAlignments = columnsCollection.Select(it => it.Alignment).ToArray();
        }

        /// <summary>
        /// Updates the row data.
        /// </summary>
        /// <param name="rowsCollection">Rows to display.</param>
        private void UpdateRowData(ITableRow[] rowsCollection)
        {
            // Call the wrapper to update its items.
            this.TableWrapper.SetRows(rowsCollection);
            // Check whether the table view has been already set.
            if (this.TableView == null)
                return;

            // Reload the displayed data.
            this.TableView?.ReloadData();
        }

        /// <summary>
        /// Method that updates search results and selects and scrolls to one of the results.
        /// </summary>
        /// <param name="searchResults">Search results.</param>
        /// <remarks>Must be executed on the main thread.</remarks>
        private void UpdateSearchResults(int[] searchResults)
        {
            // Store the search results.
            this._searchResults = searchResults;

            // Reset the search results position index.
            this._searchResultPositionIndex = null;

            // Select the first search result.
            this.NavigateToSearchResult(false);

            // Update the state variable's value.
            this.CanNavigateSearchResults.CurrentValue = searchResults.Length > 1;
        }

        /// <summary>
        /// Method that browses all the available search results.
        /// </summary>
        /// <param name="backwards">Browse backwards.</param>
        /// <remarks>
        /// If none of the search results were selected earlier - selects
        /// the first one.
        /// 
        /// If the selection has moved away from the current search result -
        /// picks the nearest one accordingly to the navigation type.
        /// If already selected search result is reselected - selects
        /// the next one accordingly to the navigation type.
        /// </remarks>
        private void NavigateToSearchResult(bool backwards = false)
        {
            // Get the total number of search results.
            var count = this._searchResults.Length;
            // Check whether there are no search results.
            if (count == 0)
                return;

            // Check whether no search result was selected yet.
            if (this._searchResultPositionIndex == null)
                // Start with the first search result.
                this._searchResultPositionIndex = 0;
            else
            {
                // Check whether the selection has moved away from the current search result.
                if (this._searchResultPositionIndex.Value >= 0 &&
                    this._searchResultPositionIndex.Value < this._searchResults.Length &&
                    this.TableView.SelectedRow != this._searchResults[this._searchResultPositionIndex.Value])
                    // Check whether the provided direction was set in reverse.
                    this._searchResultPositionIndex = backwards
                        ? Array.IndexOf(this._searchResults, this._searchResults.LastOrDefault(i =>
                            (nint)i <= this.TableView.SelectedRow))
                        : Array.IndexOf(this._searchResults, this._searchResults.FirstOrDefault(i =>
                            (nint)i >= this.TableView.SelectedRow));

                // Check whether index currently represents some search result and it was already selected.
                if (this._searchResultPositionIndex.Value >= 0 &&
                    this._searchResultPositionIndex.Value < this._searchResults.Length &&
                    this.TableView.SelectedRow == this._searchResults[this._searchResultPositionIndex.Value])
                    // Shift the index to the next or previous search result.
                    this._searchResultPositionIndex = backwards
                        ? this._searchResultPositionIndex.Value - 1
                        : this._searchResultPositionIndex.Value + 1;

                // Check whether the search result index is larger, then amount of the results available.
                if (this._searchResults.Length <= this._searchResultPositionIndex.Value)
                    // Shift index to the first, when navigating forward.
                    this._searchResultPositionIndex = 0;
                // Check whether the search result index is lower, than 0 (first) element.
                else if (this._searchResultPositionIndex.Value < 0)
                    // Shift index to the last, when navigating backwards.
                    this._searchResultPositionIndex = this._searchResults.Length - 1;
            }

            // Retrieve the required row index.
            var boundIndex = this._searchResults[this._searchResultPositionIndex.Value];

            // Perform the selection update.
            this.TableView.SelectRow(boundIndex, false);
            // Perform the row scroll.
            this.TableView.ScrollRowToVisible(boundIndex);
        }

        /// <summary>
        /// Method that handles the mouse double click events.
        /// </summary>
        /// <param name="s">Sender.</param>
        /// <param name="e">Event arguments.</param>
        public void HandleRowDoubleClick(object s, EventArgs e)
        {
            // Get the clicked row.
            var clickedRow = (int)this.TableView.ClickedRow;
            // Check whether no row was clicked.
            if (clickedRow < 0)
                return;

            // Send the table view double click event.
            this.RequestsSender.NotifyRowDoubleClicked(this.Rows[clickedRow]);
        }

        /// <summary>
        /// Creates the table view wrapper.
        /// </summary>
        private void CreateTableWrapper()
        {
            // The wrapper shares this backend's requests sender, so requests raised by the wrapper
            // and by this class go through one sender.
            this._dataSource = new TableViewWrapper(this.RequestsSender);
        }

        #endregion Private Methods

        /// <summary>
        /// Table view held by the wrapper; `NULL` until it has been attached.
        /// </summary>
        private NSTableView TableView
        {
            // This is null until AttachTableView has been called. Selecting and scrolling members
            // dereference it without a check, so they expect the view to be attached first.
            get { return this.TableWrapper.TableView; }
        }

        /// <summary>
        /// Rows currently held by the wrapper.
        /// </summary>
        public ITableRow[] Rows
        {
            // This reads the wrapper's FixedRows, which UpdateRows replaces. Indexes from the
            // table view, such as ClickedRow in HandleRowDoubleClick, are used directly as indexes
            // into this array.
            get { return this.TableWrapper.Rows; }
        }

        /// <summary>
        /// This can be called before or after rows are supplied. The wrapper is created on first
        /// use in either case.
        /// </summary>
        internal void AttachTableView(NSTableView tableView)
        {
            // Pass the call down to the wrapper.
            this.TableWrapper.SetTableView(tableView);
        }

        /// <summary>
        /// Only a wrapper that already exists is disposed. The property is not used here, so
        /// Dispose never creates a wrapper just to release it.
        /// </summary>
        public void Dispose()
        {
            // Check whether the wrapper was ever initialized.
            this._dataSource?.Dispose();
        }
    }
}
