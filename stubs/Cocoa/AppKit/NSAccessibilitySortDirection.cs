// Stand-in for the macOS framework type AppKit.NSAccessibilitySortDirection, headless.
namespace AppKit
{
	public enum NSAccessibilitySortDirection : long
	{
		Unknown = 0,
		Ascending = 1,
		Descending = 2,
	}
}
