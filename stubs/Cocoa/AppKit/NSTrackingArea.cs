// Stand-in for the macOS framework type AppKit.NSTrackingArea, headless: a rectangle, options and owner, stored.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSTrackingArea : NSObject
	{
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			Rect = rect;
			Options = options;
			Owner = owner;
			UserInfo = userInfo;
		}

		public CGRect Rect { get; }

		public NSTrackingAreaOptions Options { get; }

		public NSObject Owner { get; }

		public NSDictionary UserInfo { get; }
	}
}
