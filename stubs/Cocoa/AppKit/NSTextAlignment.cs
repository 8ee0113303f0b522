// Stand-in for the macOS framework type AppKit.NSTextAlignment, headless.
namespace AppKit
{
	public enum NSTextAlignment : ulong
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justified = 3,
		Natural = 4
	}
}
