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

		public virtual nfloat KnobProportion { get; set; }

		/// <summary>Without a window nothing of the scroller is shown, so none of its parts is usable.</summary>
		public virtual NSUsableScrollerParts UsableParts => NSUsableScrollerParts.NoScrollerParts;

		/// <summary>Every part covers the whole scroller here.</summary>
		public virtual CGRect RectForPart (NSScrollerPart partCode)
		{
			return Bounds;
		}

		public virtual void DrawKnob ()
		{
		}

		public virtual void DrawKnobSlot (CGRect slotRect, bool highlight)
		{
		}
	}
}
