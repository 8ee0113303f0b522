// Stand-in for the macOS framework type AppKit.NSFont, headless: a name and a size.
using Foundation;

namespace AppKit
{
	public partial class NSFont : NSObject
	{
		internal NSFont (string fontName, nfloat pointSize)
		{
			FontName = fontName;
			PointSize = pointSize;
		}

		public string FontName { get; }

		public nfloat PointSize { get; }

		public static NSFont SystemFontOfSize (nfloat fontSize)
		{
			return new NSFont (".AppleSystemUIFont", fontSize);
		}

		public static NSFont BoldSystemFontOfSize (nfloat fontSize)
		{
			return new NSFont (".AppleSystemUIFontBold", fontSize);
		}
	}
}
