// Stand-in for the macOS framework type AppKit.NSBackingStore, headless.
namespace AppKit
{
	public enum NSBackingStore : ulong
	{
		Retained = 0,
		Nonretained = 1,
		Buffered = 2
	}
}
