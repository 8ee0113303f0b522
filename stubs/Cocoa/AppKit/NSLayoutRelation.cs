// Stand-in for the macOS framework type AppKit.NSLayoutRelation, headless.
namespace AppKit
{
	public enum NSLayoutRelation : long
	{
		LessThanOrEqual = -1,
		Equal = 0,
		GreaterThanOrEqual = 1
	}
}
