// Stand-in for the macOS framework type AppKit.NSWindowTitleVisibility, headless.
namespace AppKit
{
	public enum NSWindowTitleVisibility : long
	{
		Visible = 0,
		Hidden = 1
	}
}
