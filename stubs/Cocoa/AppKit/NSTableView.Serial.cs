// Stand-in for the macOS framework type AppKit.NSTableView, headless: grid and selection settings are held, row views are made on request and kept by row, nothing is drawn.
using System.Collections.Generic;
using CoreGraphics;

namespace AppKit
{
	public partial class NSTableView
	{
		readonly Dictionary<nint, NSTableRowView> rowViews = new Dictionary<nint, NSTableRowView> ();

		public virtual NSColor GridColor { get; set; }

		public virtual NSTableViewGridStyle GridStyleMask { get; set; }

		public virtual bool AllowsMultipleSelection { get; set; }

		public virtual NSAccessibilitySortDirection AccessibilitySortDirection { get; set; }

		/// <summary>Nothing is drawn here.</summary>
		public virtual void DrawBackground (CGRect clipRect)
		{
		}

		/// <summary>No view is kept for reuse, so none is found.</summary>
		public virtual NSView MakeView (string identifier, Foundation.NSObject owner)
		{
			return null;
		}

		/// <summary>The row view of a row: the one made before, else, if asked, one the delegate makes.</summary>
		public virtual NSTableRowView GetRowView (nint row, bool makeIfNecessary)
		{
			if (rowViews.TryGetValue (row, out var rowView) || !makeIfNecessary)
				return rowView;
			rowView = Delegate?.CoreGetRowView (this, row) ?? new NSTableRowView ();
			rowViews [row] = rowView;
			return rowView;
		}
	}
}
