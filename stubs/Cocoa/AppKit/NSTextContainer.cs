// Stand-in for the macOS framework type AppKit.NSTextContainer, headless: the area text is laid out in, stored.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSTextContainer : NSObject
	{
		public NSTextContainer ()
		{
		}

		public virtual bool WidthTracksTextView { get; set; } = true;

		public virtual CGSize Size { get; set; }
	}
}
