// Stand-in for the macOS framework type AppKit.NSLineBreakMode, headless.
namespace AppKit
{
	public enum NSLineBreakMode : ulong
	{
		ByWordWrapping = 0,
		CharWrapping = 1,
		Clipping = 2,
		TruncatingHead = 3,
		TruncatingTail = 4,
		TruncatingMiddle = 5,
		WordWrapping = ByWordWrapping
	}
}
