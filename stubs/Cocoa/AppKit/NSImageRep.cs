// Stand-in for the macOS framework type AppKit.NSImageRep, headless: a representation of an image holds its sizes.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSImageRep : NSObject
	{
		public nint PixelsWide { get; set; }

		public nint PixelsHigh { get; set; }

		public CGSize Size { get; set; }
	}
}
