// Stand-in for the macOS framework type AppKit.NSColor, headless: the members the channel views call.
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
