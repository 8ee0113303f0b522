// Stand-in for the macOS framework type AppKit.NSSlider, headless: it holds its value within its range.
using CoreGraphics;

namespace AppKit
{
	public partial class NSSlider : NSControl
	{
		public NSSlider ()
		{
		}

		public NSSlider (CGRect frameRect) : base (frameRect)
		{
		}

		public virtual NSColor TrackFillColor { get; set; }
	}
}
