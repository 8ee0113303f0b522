// Stand-in for the macOS framework type AppKit.NSCellStateValue, headless.
namespace AppKit
{
	public enum NSCellStateValue : long
	{
		Mixed = -1,
		Off = 0,
		On = 1
	}
}
