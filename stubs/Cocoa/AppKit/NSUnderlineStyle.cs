// Stand-in for the macOS framework type AppKit.NSUnderlineStyle, headless.
namespace AppKit
{
	public enum NSUnderlineStyle : long
	{
		None = 0,
		Single = 1,
		Thick = 2,
		Double = 9
	}
}
