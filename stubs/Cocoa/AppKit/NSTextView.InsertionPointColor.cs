// Stand-in for the macOS framework type AppKit.NSTextView, headless: the insertion point colour is held, nothing is drawn.
namespace AppKit
{
	public partial class NSTextView
	{
		public virtual NSColor InsertionPointColor { get; set; }
	}
}
