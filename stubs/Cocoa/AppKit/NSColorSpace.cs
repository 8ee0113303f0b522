// Stand-in for the macOS framework type AppKit.NSColorSpace, headless: colours here are all RGB.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSColorSpace : NSObject
	{
		public static NSString Named { get; } = new NSString ("NSNamedColorSpace");

		public static NSColorSpace GenericRGBColorSpace { get; } = new NSColorSpace ();

		public CGColorSpace ColorSpace { get; } = CGColorSpace.CreateDeviceRGB ();
	}
}
