// Stand-in for the macOS framework type AppKit.NSColor, headless: the named colour the instruments panel uses.
namespace AppKit
{
	public partial class NSColor
	{
		public static NSColor Red => new NSColor (1, 0, 0, 1);
	}
}
