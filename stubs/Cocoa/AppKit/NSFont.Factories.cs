// Stand-in for the macOS framework type AppKit.NSFont, headless: the system font at a double size, and a font by name.
namespace AppKit
{
	public partial class NSFont
	{
		public static NSFont SystemFontOfSize (double fontSize)
		{
			return SystemFontOfSize ((nfloat) fontSize);
		}

		public static NSFont FromFontName (string fontName, nfloat fontSize)
		{
			return new NSFont (fontName, fontSize);
		}
	}
}
