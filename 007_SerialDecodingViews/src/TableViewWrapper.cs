/*
 * Gives an NSTableView its row count from a row array that the owning code sets, and turns a
 * change in the table's sort order into a sort request naming the column index and direction. The
 * row array starts empty, so the table reports no rows until SetRows or the Rows setter supplies
 * some. The NSTableView reference is only stored and handed back through TableView.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.Interfaces.Table;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
    /// <summary>
    /// This class implements the data source that is attached to an <see cref="NSTableView"/>
    /// </summary>
    public class TableViewWrapper : NSTableViewDataSource
    {
        
        /// <summary>
        /// The synchronizer service provider
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        
        /// <summary>
        /// The sender of the table request
        /// </summary>
        private readonly ITableRequestsSender requestsSender;

        private NSTableView tableView;
        /// <summary>
        /// An empty array rather than null lets GetRowCount return 0 before any rows are set.
        /// </summary>
        private ITableRow[] rows = new ITableRow[0];

        public TableViewWrapper(ITableRequestsSender requestsSender)
        {
            this.requestsSender = requestsSender;
        }

        public NSTableView TableView
        {
            get
            {
                return this.tableView;
            }
            private set
            {
                this.tableView = value;
            }
        }

        public ITableRow[] Rows
        {
            get
            {
                return this.rows;
            }
            // A null array here would make GetRowCount throw, since it reads Length directly.
            set
            {
                this.rows = value;
            }
        }

        #region Implementation of NSTableViewDataSource

        public override void SortDescriptorsChanged(NSTableView tableView, NSSortDescriptor[] oldDescriptors)
        {
            // Only the primary (first) sort descriptor is used; if there are none, no request is
            // sent.
            if (tableView.SortDescriptors.Length <= 0) return;
            var descriptor = tableView.SortDescriptors[0];
            string key = descriptor.Key;
            bool ascending = descriptor.Ascending;
            var sortDirection = ascending ? SortDirection.Ascending : SortDirection.Descending;

            // The descriptor key is matched against column identifiers to find the column's
            // position. With columns "a" and "b", key "b" gives index 1; if no column matches, num
            // stays null and nothing is sent.
            int? num = null;
            
            var tableColumns = tableView.TableColumns();
            for (var index = 0; index < tableColumns.Count(); index++)
            {
                var column = tableColumns[index];
                if (column.Identifier != key) continue;
                num = index;
                break;
            }

            if (num.HasValue)
            {
                this.requestsSender.NotifySortingChanged(sortDirection, num.Value);
            }
        }

        /// <summary>
        /// The count comes straight from the current array, so assigning new rows changes what the
        /// table reports the next time it asks.
        /// </summary>
        public override nint GetRowCount(NSTableView tableView)
        {
            return (nint)this.Rows.Length;
        }

        #endregion

        /// <summary>
        /// TableView has a private setter, so this is the only way to store the table reference
        /// from outside the class.
        /// </summary>
        internal void SetTableView(NSTableView tableView)
        {
            this.TableView = tableView;
        }

        internal void SetRows(ITableRow[] rows)
        {
            this.Rows = rows;
        }
    }
}
