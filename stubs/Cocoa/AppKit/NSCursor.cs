// Stand-in for the macOS framework type AppKit.NSCursor, headless: a blank placeholder image, since no cursor art came with the code.
using Foundation;

namespace AppKit
{
	public partial class NSCursor : NSObject
	{
		public NSCursor (NSImage image)
		{
			Image = image;
		}

		public NSImage Image { get; }

		public static NSCursor PointingHandCursor { get; } = new NSCursor (new NSImage ());
	}
}
