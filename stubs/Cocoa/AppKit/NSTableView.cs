// Stand-in for the macOS framework type AppKit.NSTableView, headless: reloading asks the data source for its rows and the delegate for each cell's view, which become the table's subviews.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSTableView : NSControl
	{
		readonly List<NSTableColumn> columns = new List<NSTableColumn> ();
		readonly List<NSView> cellViews = new List<NSView> ();

		public NSTableView ()
		{
		}

		public NSTableView (CGRect frameRect) : base (frameRect)
		{
		}

		public event EventHandler DoubleClick;

		public virtual INSTableViewDataSource DataSource { get; set; }

		public virtual NSTableViewDelegate Delegate { get; set; }

		public virtual nfloat RowHeight { get; set; } = 17;

		public virtual NSColor BackgroundColor { get; set; }

		public virtual NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }

		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }

		public virtual NSTableHeaderView HeaderView { get; set; } = new NSTableHeaderView ();

		public virtual NSSortDescriptor [] SortDescriptors { get; set; } = new NSSortDescriptor [0];

		public nint ColumnCount => columns.Count;

		public nint SelectedRow { get; private set; } = -1;

		/// <summary>The host sends no double clicks to table rows, so no row is ever the clicked one.</summary>
		public nint ClickedRow => -1;

		public NSTableColumn [] TableColumns ()
		{
			return columns.ToArray ();
		}

		/// <summary>Like the display of a table, adding a column loads the rows once the data source and delegate are set.</summary>
		public void AddColumn (NSTableColumn tableColumn)
		{
			columns.Add (tableColumn);
			if (DataSource != null && Delegate != null)
				ReloadData ();
		}

		public void RemoveColumn (NSTableColumn tableColumn)
		{
			columns.Remove (tableColumn);
		}

		public void ReloadData ()
		{
			foreach (var view in cellViews)
				view.RemoveFromSuperview ();
			cellViews.Clear ();
			var rows = DataSource?.GetRowCount (this) ?? 0;
			for (nint row = 0; row < rows; row++) {
				foreach (var column in columns) {
					var view = Delegate?.GetViewForItem (this, column, row);
					if (view == null)
						continue;
					AddSubview (view);
					cellViews.Add (view);
				}
			}
		}

		public void SelectRow (nint row, bool byExtendingSelection)
		{
			SelectedRow = row;
			Delegate?.SelectionDidChange (NSNotification.FromName ("NSTableViewSelectionDidChangeNotification", this));
		}

		/// <summary>Nothing scrolls here: every row is in view.</summary>
		public void ScrollRowToVisible (nint row)
		{
		}
	}
}
