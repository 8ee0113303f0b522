// Stand-in for the macOS framework type AppKit.NSUsableScrollerParts, headless.
namespace AppKit
{
	public enum NSUsableScrollerParts : ulong
	{
		NoScrollerParts,
	}
}
