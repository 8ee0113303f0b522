// Stand-in for the macOS framework type AppKit.NSColor, headless: the light grey named colour.
namespace AppKit
{
	public partial class NSColor
	{
		public static NSColor LightGray => new NSColor ((nfloat) (2 / 3.0), (nfloat) (2 / 3.0), (nfloat) (2 / 3.0), 1);
	}
}
