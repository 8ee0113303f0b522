// Stand-in for the macOS framework type AppKit.NSView, headless: a view cached into a bitmap gives one of its size, with nothing drawn.
using CoreGraphics;

namespace AppKit
{
	public partial class NSView
	{
		/// <summary>A bitmap of the rect's size, a pixel a point.</summary>
		public NSBitmapImageRep BitmapImageRepForCachingDisplayInRect (CGRect rect)
		{
			return new NSBitmapImageRep { PixelsWide = (nint)rect.Width, PixelsHigh = (nint)rect.Height, Size = rect.Size };
		}

		public void CacheDisplay (CGRect rect, NSBitmapImageRep bitmapImageRep)
		{
		}
	}
}
