// Stand-in for the macOS framework type AppKit.NSLayoutConstraintOrientation, headless.
namespace AppKit
{
	public enum NSLayoutConstraintOrientation : long
	{
		Horizontal = 0,
		Vertical = 1
	}
}
