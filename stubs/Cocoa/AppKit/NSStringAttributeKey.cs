// Stand-in for the macOS framework type AppKit.NSStringAttributeKey, headless: the attribute names of attributed strings.
using Foundation;

namespace AppKit
{
	public static partial class NSStringAttributeKey
	{
		public static NSString Font { get; } = new NSString ("NSFont");

		public static NSString ForegroundColor { get; } = new NSString ("NSColor");

		public static NSString UnderlineStyle { get; } = new NSString ("NSUnderline");

		public static NSString UnderlineColor { get; } = new NSString ("NSUnderlineColor");

		public static NSString Cursor { get; } = new NSString ("NSCursor");
	}
}
