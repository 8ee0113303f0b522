// Stand-in for the macOS framework type AppKit.NSFont, headless: the title bar font, at the system size when none is given.
namespace AppKit
{
	public partial class NSFont
	{
		public static NSFont TitleBarFontOfSize (nfloat fontSize)
		{
			return new NSFont (".SFNSDisplay", fontSize > 0 ? fontSize : 13);
		}
	}
}
