// Stand-in for the macOS framework type AppKit.NSPrintingOrientation, headless.
namespace AppKit
{
	public enum NSPrintingOrientation : ulong
	{
		Portrait = 0,
		Landscape = 1
	}
}
