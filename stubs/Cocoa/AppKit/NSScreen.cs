// Stand-in for the macOS framework type AppKit.NSScreen, headless: one screen of a fixed size
// with no menu bar or Dock taking any of it.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen ();

		public CGRect Frame { get; } = new CGRect (0, 0, 1920, 1080);

		public CGRect VisibleFrame => Frame;

		public NSWindowDepth Depth => NSWindowDepth.TwentyfourBitRgb;
	}
}
