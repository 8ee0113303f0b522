// Stand-in for the macOS framework type AppKit.NSBorderType, headless.
namespace AppKit
{
	public enum NSBorderType : ulong
	{
		NoBorder = 0,
		LineBorder = 1,
		BezelBorder = 2,
		GrooveBorder = 3
	}
}
