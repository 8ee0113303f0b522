// Stand-in for the macOS framework type AppKit.NSView, headless: the request to update constraints is held; the window a view is about to move to is announced.
namespace AppKit
{
	public partial class NSView
	{
		public virtual bool NeedsUpdateConstraints { get; set; }

		public virtual void ViewWillMoveToWindow (NSWindow newWindow)
		{
		}
	}
}
