/*
 * Keeps a table's row views in step with a list of items by pairing each item with an NSView built
 * by a caller-supplied factory, held in insertion order in an ordered keyed store. Optional static
 * items are placed first, then the initial items, in reverse when requested. If the source raises
 * collection-change notifications, the handler mirrors each add, remove, replace, move or reset
 * into the store, disposes views that are dropped, and raises Changed. The table asks for a row
 * count computed from the item count and its column count, and fetches views by position through
 * GetViewAt, shifted by RowOffset.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using AppKit;
    using Foundation;
    using Velbebex.Common.Types.Collections;

    public class ItemViewDataSource<T> : NSTableViewDataSource
    {
        /// <summary>
        /// Keys are the items and values are their views; position in this store is the display
        /// order, with static rows at the front.
        /// </summary>
        private readonly OrderedDictionary elements = new OrderedDictionary();
        private Func<T, NSView> createRowFunc;
        private bool reverseList;
        /// <summary>
        /// Number of leading positions taken by static or AddItem entries; non-reversed change
        /// indices are shifted past them.
        /// </summary>
        private int staticRows;
        private int selectedIndex;
        /// <summary>
        /// Kept only so Dispose can unsubscribe the handler.
        /// </summary>
        private INotifyCollectionChanged observableCollection;
        private EventHandler changeHandlers;

        /// <summary>
        /// Raised directly from the collection handler, SelectedIndex and AddItem through the
        /// backing delegate field.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                changeHandlers += value;
            }

            remove
            {
                changeHandlers -= value;
            }
        }

        /// <summary>
        /// A plain array raises no notifications, so later changes to it are not reflected here.
        /// </summary>
        public ItemViewDataSource(T[] initialValues, Func<T, NSView> createRow, bool reverseList, params T[] staticValues)
        {
            this.Setup(null, initialValues, createRow, reverseList, staticValues);
        }

        public ItemViewDataSource(ISynchronizedCollection<T> initialValues, Func<T, NSView> createRow, bool reverseList, params T[] staticValues)
        {
            this.Setup(initialValues, initialValues, createRow, reverseList, staticValues);
        }

        public ItemViewDataSource(ObservableCollection<T> initialValues, Func<T, NSView> createRow, bool reverseList, params T[] staticValues)
        {
            this.Setup(initialValues, initialValues, createRow, reverseList, staticValues);
        }

        private void Setup(INotifyCollectionChanged notifyCollectionChanged, IEnumerable<T> initialValues, Func<T, NSView> createRow, bool reverseList, params T[] staticValues)
        {
            // The factory must be stored before either CreateRows call, since both invoke it.
            this.createRowFunc = createRow;
            this.staticRows = staticValues.Length;
            // Static items are added before the collection items so they occupy the first
            // positions.
            this.CreateRows(staticValues);
            this.reverseList = reverseList;
            this.CreateRows(this.reverseList ? initialValues.Reverse() : initialValues);

            if (notifyCollectionChanged != null)
            {
                this.observableCollection = notifyCollectionChanged;
                this.observableCollection.CollectionChanged += this.OnCollectionChanged;
            }
        }

        private void CreateRows(IEnumerable<T> list)
        {
            foreach (T element in list)
            {
                this.elements.Add(element, this.createRowFunc(element));
            }
        }

        /// <summary>
        /// A negative index or one past the end appends; an index equal to the count goes to
        /// Insert, which also places the row at the end.
        /// </summary>
        private void CreateRow(T element, int index)
        {
            NSView row = this.createRowFunc(element);

            if (index < 0)
            {
                this.elements.Add(element, row);
            }
            else if (index > this.elements.Count)
            {
                this.elements.Add(element, row);
            }
            else
            {
                this.elements.Insert(index, element, row);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            bool notify = false;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        int newItemsCount = args.NewItems.Count;

                        if (newItemsCount > 0)
                        {
                            notify = true;

                            for (int i = 0; i < newItemsCount; i++)
                            {
                                object item = args.NewItems[i];
                                // An unknown starting index (-1) stays -1 in the non-reversed path
                                // only when there are no static rows. Example: staticRows 2,
                                // NewStartingIndex 3, second item (i 1) maps to 3 + 1 + 2 = 6.
                                int index = args.NewStartingIndex >= 0 ? i + args.NewStartingIndex : -1;

                                if (this.reverseList)
                                {
                                    // In a reversed list a source index counts from the end.
                                    // Example: 5 stored rows and source index 0 gives 5, which
                                    // places the row last.
                                    index = this.elements.Count - index;
                                }
                                else
                                {
                                    index = index + this.staticRows;
                                }

                                this.CreateRow((T)item, index);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        // Notification depends on the reported count, even if none of the old
                        // items are found here.
                        notify = args.OldItems.Count > 0;

                        foreach (object item in args.OldItems)
                        {
                            if (item is T element && this.elements.Contains(element))
                            {
                                // Casting to object selects the key lookup, so an item of type int
                                // is not read as a position by the int indexer.
                                if (this.elements[(object)element] is NSView view)
                                {
                                    view.Dispose();
                                }

                                this.elements.Remove(element);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                    {
                        int replaceCount = args.NewItems.Count;

                        if (replaceCount > 0)
                        {
                            notify = true;

                            for (int i = 0; i < replaceCount; i++)
                            {
                                object oldItem = args.OldItems[i];

                                // The old view is disposed and its entry removed before the new
                                // one is inserted, so the reversed mapping below uses the count
                                // after removal.
                                if (this.elements[oldItem] is NSView view)
                                {
                                    view.Dispose();
                                }

                                this.elements.Remove(oldItem);

                                int index = args.NewStartingIndex >= 0 ? i + args.NewStartingIndex : -1;

                                if (this.reverseList)
                                {
                                    index = this.elements.Count - index;
                                }
                                else
                                {
                                    index += this.staticRows;
                                }

                                this.CreateRow((T)args.NewItems[i], index);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    {
                        int moveCount = args.NewItems.Count;

                        if (moveCount > 0)
                        {
                            notify = true;

                            int oldindex = 0;

                            while (oldindex < moveCount)
                            {
                                object oldItem = args.OldItems[oldindex];

                                // A move keeps the existing view rather than building a new one
                                // through the factory.
                                object view = this.elements[oldItem];

                                this.elements.Remove(oldItem);

                                int index = args.NewStartingIndex >= 0 ? args.NewStartingIndex + oldindex : -1;

                                if (this.reverseList)
                                {
                                    index = this.elements.Count - index;
                                }
                                else
                                {
                                    index += this.staticRows;
                                }

                                // A mapped index outside the range 0 to the count appends the row
                                // instead of inserting it.
                                if (index > this.elements.Count || index < 0)
                                {
                                    this.elements.Add(oldItem, view);
                                }
                                else
                                {
                                    this.elements.Insert(index, oldItem, view);
                                }

                                oldindex++;
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:

                    if (this.elements.Count > 0)
                    {
                        foreach (var view in this.elements.Values)
                        {
                            if (view is NSView item)
                            {
                                item.Dispose();
                            }
                        }

                        this.elements.Clear();
                        // A reset also drops the static rows and any AddItem entries, so the
                        // counter returns to zero.
                        this.staticRows = 0;

                        notify = true;
                    }

                    break;

                default:
                    // Unhandled actions change nothing and raise no event.
                    notify = false;
                    break;
            }

            if (notify)
            {
                this.changeHandlers?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Added to the stored count in ItemCount and subtracted from the row in GetViewAt.
        /// </summary>
        public int RowOffset { get; set; }

        public int SelectedIndex
        {
            get => this.selectedIndex;
            // Assigning the same value raises no event; any other value raises Changed, because it
            // can change ItemCount.
            set
            {
                if(this.selectedIndex == value)
                {
                    return;
                }

                this.selectedIndex = value;
                this.changeHandlers?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The new entry goes to position 0 and counts as one more static row, so later collection
        /// indices are shifted past it.
        /// </summary>
        public void AddItem(T value)
        {
            var item = value;
            int i = 0;

            this.CreateRow(item, i);
            this.staticRows += 1;

            this.changeHandlers?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Items fill the table across its columns, so rows are the item count divided by columns,
        /// rounded up. Example: 7 items in 3 columns gives 2 + 1 = 3. Zero columns returns 0 before
        /// the division.
        /// </summary>
        public override nint GetRowCount(NSTableView tableView)
        {
            if (tableView.ColumnCount == 0)
            {
                return 0;
            }

            var rows = this.ItemCount();
            var cols = (int)tableView.ColumnCount;
            return (nint)(rows / cols + (rows % cols > 0 ? 1 : 0));
        }

        /// <summary>
        /// Returns null when the shifted position falls outside the stored rows, including
        /// positions below RowOffset.
        /// </summary>
        public NSView GetViewAt(int row)
        {
            row -= this.RowOffset;

            return row < this.elements.Count && row >= 0 ? this.elements[row] as NSView : null;
        }

        /// <summary>
        /// A positive selectedIndex caps the count. Example: 10 stored rows and RowOffset 0 give 4
        /// for selectedIndex 4, 10 for selectedIndex 15, and 10 for 0 or a negative value.
        /// </summary>
        public int ItemCount()
        {
            var numberOfRows = this.elements.Count + this.RowOffset;

            if (this.selectedIndex > 0)
            {
                if (this.selectedIndex >= numberOfRows)
                {
                    return numberOfRows;
                }
                else
                {
                    return this.selectedIndex;
                }
            }
            else
            {
                return numberOfRows;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (this.observableCollection != null)
                {
                    // Unsubscribing stops the source collection from calling back into a disposed
                    // object.
                    this.observableCollection.CollectionChanged -= this.OnCollectionChanged;
                }

                // Views built by the factory belong to this object and are disposed with it.
                foreach (var view in this.elements.Values)
                {
                    if (view is NSView item)
                    {
                        item.Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
