// Stand-in for the macOS framework type AppKit.NSScroller, headless.
using CoreGraphics;

namespace AppKit
{
	public partial class NSScroller : NSControl
	{
		public NSScroller ()
		{
		}

		public NSScroller (CGRect frameRect) : base (frameRect)
		{
		}

		public virtual void DrawKnob ()
		{
		}

		public virtual void DrawKnobSlot (CGRect slotRect, bool highlight)
		{
		}
	}
}
