// Stand-in for the macOS framework type AppKit.NSScrollView, headless: its scrollers and background.
namespace AppKit
{
	public partial class NSScrollView
	{
		public virtual NSScroller VerticalScroller { get; set; } = new NSScroller ();

		public virtual NSScroller HorizontalScroller { get; set; } = new NSScroller ();

		public virtual NSColor BackgroundColor { get; set; }

		public virtual bool DrawsBackground { get; set; } = true;
	}
}
