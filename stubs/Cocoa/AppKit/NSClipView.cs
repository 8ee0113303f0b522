// Stand-in for the macOS framework type AppKit.NSClipView, headless: it holds the point it was scrolled to.
using CoreGraphics;

namespace AppKit
{
	public partial class NSClipView : NSView
	{
		public CGPoint ScrolledTo { get; private set; }

		public virtual void ScrollToPoint (CGPoint newOrigin)
		{
			ScrolledTo = newOrigin;
		}
	}
}
