// Stand-in for the macOS framework type AppKit.NSLayoutPriority: the named priorities of a layout constraint.
namespace AppKit
{
	public enum NSLayoutPriority
	{
		Required = 1000,
	}
}
