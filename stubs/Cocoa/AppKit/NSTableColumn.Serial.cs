// Stand-in for the macOS framework type AppKit.NSTableColumn, headless: header, sorting, resizing and hiding are held.
using Foundation;

namespace AppKit
{
	public partial class NSTableColumn
	{
		public virtual NSTableHeaderCell HeaderCell { get; set; } = new NSTableHeaderCell ();

		public virtual NSSortDescriptor SortDescriptorPrototype { get; set; }

		public virtual NSTableColumnResizing ResizingMask { get; set; }

		public virtual bool Hidden { get; set; }
	}
}
