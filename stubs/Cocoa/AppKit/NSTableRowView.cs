// Stand-in for the macOS framework type AppKit.NSTableRowView, headless: its settings are held, nothing is drawn.
using CoreGraphics;

namespace AppKit
{
	public partial class NSTableRowView : NSView
	{
		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		/// <summary>Nothing is drawn here.</summary>
		public virtual void DrawSelection (CGRect dirtyRect)
		{
		}
	}
}
