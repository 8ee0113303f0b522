// Stand-in for the macOS framework type AppKit.NSTabState, headless.
namespace AppKit
{
	public enum NSTabState : ulong
	{
		Selected = 0,
		Background = 1,
		Pressed = 2
	}
}
