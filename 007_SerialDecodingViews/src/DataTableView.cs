/*
 * Displays a collection as an AppKit table in which each cell is a view built for one item. An
 * ItemViewDataSource supplies the rows and a TableDelegate reports selection changes. The three
 * public constructors wrap the items in a data source and pass it to one private constructor,
 * which calls Configure to connect the data source and delegate, add one starting column and
 * subscribe to their events. Property setters, event relays and teardown all go through
 * RunOnUiThread, so column changes, reloads and event raises happen on the UI thread. Dispose
 * detaches the handlers first, then removes the columns and disposes the delegate and data source
 * on the UI thread.
 */
using System;

using AppKit;

using Foundation;

using System.Collections.ObjectModel;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace SerialDecodingViews
{
	public class DataTableView<T0> : NSTableView
	{
		private readonly TableDelegate<T0> tableDelegate;

		private readonly ItemViewDataSource<T0> dataSource;

		private nfloat columnWidth;

		private int pageSize;

		public int SelectedIndex
		{
			get
			{
				return dataSource.SelectedIndex;
			}
			set
			{
				dataSource.SelectedIndex = value;
			}
		}

		public int TargetColumnCount
		{
			set
			{
				// Skips the UI-thread call when the table already has the requested number of
				// columns, checked against ColumnCount at the time of the set.
				if (value != (int)ColumnCount)
				{
					this.RunOnUiThread(delegate
					{
						SetColumnCount(value);
					});
				}
			}
		}

		public nfloat ColumnWidth
		{
			get
			{
				return columnWidth;
			}
			set
			{
				columnWidth = value;
				// The width is stored before the UI-thread call, so columns that SetColumnCount
				// adds later also get it, while existing columns are resized by ApplyColumnWidth.
				this.RunOnUiThread(ApplyColumnWidth);
			}
		}

		public int PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				if (value != pageSize)
				{
					pageSize = value;
					// The page size becomes the data source's row offset, and the table then
					// reloads so the rows reflect it.
					dataSource.RowOffset = value;
					this.RunOnUiThread(delegate
					{
						ReloadData();
					});
				}
			}
		}

		private readonly ISynchronizer synchronizer;

		/// <summary>
		/// A table of one view per item, made by createRow or, when that is null, by the view
		/// locator from the item's type; the views follow the collection's changes.
		/// </summary>
		public DataTableView(ISynchronizedCollection<T0> items, Func<T0, NSView> createRow, bool reverseList)
			: this(new ItemViewDataSource<T0>(items, createRow ?? CreateLocatedView, reverseList))
		{
		}

		public DataTableView(ObservableCollection<T0> items, Func<T0, NSView> createRow, bool reverseList)
			: this(new ItemViewDataSource<T0>(items, createRow ?? CreateLocatedView, reverseList))
		{
		}

		public DataTableView(T0[] items, Func<T0, NSView> createRow, bool reverseList)
			: this(new ItemViewDataSource<T0>(items, createRow ?? CreateLocatedView, reverseList))
		{
		}

		private DataTableView(ItemViewDataSource<T0> itemSource)
		{
			// RunOnUiThread depends on this synchronizer, and every setter, event relay and
			// Dispose goes through that method.
			synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
			dataSource = itemSource;
			tableDelegate = new TableDelegate<T0>(itemSource);
			Configure();
		}

		private static NSView CreateLocatedView(T0 item)
		{
			var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
			return viewLocator.CreateView(item.GetType(), item) as NSView;
		}

		public event EventHandler SelectionChanged;

		public event EventHandler DataReloaded;

		public void AddItem(T0 item)
		{
			dataSource.AddItem(item);
		}

		private void Configure()
		{
			AppKit.NSTableColumn nSTableColumn = default(AppKit.NSTableColumn);
			base.DataSource = dataSource;
			RowHeight = LayoutMetrics.PrimaryMargin;
			// The identifier "0" fits the index numbering in SetColumnCount, so columns added
			// later are named "1", "2" and so on.
			nSTableColumn = new AppKit.NSTableColumn("0");
			// At construction columnWidth is still zero, so this column stays at zero width until
			// ColumnWidth is set.
			nSTableColumn.Width = columnWidth;
			BackgroundColor = NSColor.Clear;
			ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			this.FocusRingType = NSFocusRingType.None;
			HeaderView = null;
			base.Delegate = tableDelegate;
			AddColumn(nSTableColumn);
			dataSource.Changed += OnDataChanged;
			tableDelegate.SelectionChanged += OnSelectionChanged;
		}

		private void RunOnUiThread(Action action)
		{
			// Off the UI thread the action is handed to the main thread; on the UI thread a
			// non-null action runs at once.
			if (!this.synchronizer.IsOnUiThread())
			{
				this.synchronizer.InvokeOnMainThread(action);
			}
			else if (action != null)
			{
				action();
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			this.RunOnUiThread(delegate
			{
				EventHandler eventHandler = this.SelectionChanged;
				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			});
		}

		private void OnDataChanged(object sender, EventArgs e)
		{
			this.RunOnUiThread(delegate
			{
				ReloadData();
				EventHandler eventHandler = this.DataReloaded;
				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			});
		}

		private void SetColumnCount(int count)
		{
			int columnCount = (int)ColumnCount;
			// Adds columns from the current count up to count, each named by its index and given
			// the stored width; for example, going from 1 to 3 adds "1" and "2".
			for (int num = columnCount; num < count; num++)
			{
				AppKit.NSTableColumn column = new AppKit.NSTableColumn(num.ToString())
				{
					Width = columnWidth
				};
				AddColumn(column);
			}
			// Removes columns from the last index downward while the index is at least count; for
			// example, going from 4 to 2 removes indices 3 and then 2. For any one count, at most
			// one of these two loops does work.
			int num2 = columnCount - 1;
			while (true)
			{
				if (num2 >= count)
				{
					AppKit.NSTableColumn nSTableColumn = TableColumns()[num2];
					RemoveColumn(nSTableColumn);
					nSTableColumn.Dispose();
					num2--;
					continue;
				}
				break;
			}
			ReloadData();
		}

		private void ApplyColumnWidth()
		{
			AppKit.NSTableColumn[] array = TableColumns();
			for (int i = 0; i < array.Length; i++)
			{
				AppKit.NSTableColumn nSTableColumn = array[i];
				// Only columns whose width differs from the stored value are reassigned.
				if (!(nSTableColumn.Width == columnWidth))
				{
					nSTableColumn.Width = columnWidth;
				}
			}
		}

		private void RemoveAllColumns()
		{
			while (ColumnCount > 0)
			{
				// Always takes the first column until none remain, disposing each one after it is
				// removed.
				AppKit.NSTableColumn item = TableColumns()[0];
				RemoveColumn(item);
				item.Dispose();
			}
			((NSObject)tableDelegate).Dispose();
			((NSObject)dataSource).Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handlers are detached before teardown, so data or selection events raised
				// during disposal no longer reach this view.
				tableDelegate.SelectionChanged -= OnSelectionChanged;
				dataSource.Changed -= OnDataChanged;
				this.RunOnUiThread(RemoveAllColumns);
			}
			base.Dispose(disposing);
		}
	}
}
