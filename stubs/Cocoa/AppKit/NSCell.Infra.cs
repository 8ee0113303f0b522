// Stand-in for the macOS framework type AppKit.NSCell, headless: the drawing hooks the infrastructure cells override.
using CoreGraphics;

namespace AppKit
{
	public partial class NSCell
	{
		public virtual CGRect DrawingRectForBounds (CGRect theRect)
		{
			return theRect;
		}

		public virtual CGRect TitleRectForBounds (CGRect theRect)
		{
			return theRect;
		}

		public virtual void DrawWithFrame (CGRect cellFrame, NSView inView)
		{
			DrawInteriorWithFrame (cellFrame, inView);
		}

		public virtual void DrawInteriorWithFrame (CGRect cellFrame, NSView inView)
		{
		}
	}
}
