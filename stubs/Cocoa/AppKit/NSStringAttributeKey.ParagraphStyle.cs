// Stand-in for the macOS framework type AppKit.NSStringAttributeKey, headless: the paragraph style attribute name.
using Foundation;

namespace AppKit
{
	public static partial class NSStringAttributeKey
	{
		public static NSString ParagraphStyle { get; } = new NSString ("NSParagraphStyle");
	}
}
