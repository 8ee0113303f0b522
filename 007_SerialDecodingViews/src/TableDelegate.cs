/*
 * Lays a flat list of items out as a grid across the table's columns. Each cell's item index is
 * worked out from the column's numeric identifier and the row, and that item's view comes from the
 * shared item source. Selection changes in the table are passed on through an event.
 */
using System;
using AppKit;
using Foundation;
using Velbebex.Interfaces.Table;

namespace SerialDecodingViews
{
    
    /// <summary>
    /// This class implements the delegate that is attached to an <see cref="NSTableView"/>.
    /// It's a <see cref="NSTableViewDelegate"/>.
    /// </summary>
    public class TableDelegate<T0> : NSTableViewDelegate
    {
        
        /// <summary>
        /// The source of the item views
        /// </summary>
        private readonly ItemViewDataSource<T0> itemSource;
        
        public event EventHandler SelectionChanged;

        public TableDelegate(ItemViewDataSource<T0> itemSource)
        {
            this.itemSource = itemSource;
        }

        #region Implementation of NSTableViewDelegate

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            int id;

            // Column identifiers must parse as integers, or int.Parse throws. With 3 columns, row
            // 2 in column "1" gives index 1 + 2 * 3 = 7.
            var cell = (int)((nint) int.Parse(tableColumn.Identifier) + (row * tableView.ColumnCount));

            if (cell < this.itemSource.ItemCount())
            {
                id = cell;
            }
            else
            {
                // Cells past the last item, such as those in a partly filled final row, get no
                // view and stay empty.
                return null;
            }

            return this.itemSource.GetViewAt(id);
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler.
            var handler = this.SelectionChanged;
            if (handler == null)
                return;

            handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
