// Stand-in for the macOS framework type AppKit.NSColor, headless: an opaque colour from byte components.
namespace AppKit
{
	public partial class NSColor
	{
		public static NSColor FromRgb (byte red, byte green, byte blue)
		{
			return FromRgba (red, green, blue, (byte) 255);
		}
	}
}
