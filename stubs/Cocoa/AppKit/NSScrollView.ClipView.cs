// Stand-in for the macOS framework type AppKit.NSScrollView, headless: its clip view; nothing is drawn when it moves.
namespace AppKit
{
	public partial class NSScrollView
	{
		public virtual NSClipView ContentView { get; set; } = new NSClipView ();

		public virtual void ReflectScrolledClipView (NSClipView clipView)
		{
		}
	}
}
