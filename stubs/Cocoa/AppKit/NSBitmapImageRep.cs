// Stand-in for the macOS framework type AppKit.NSBitmapImageRep, headless: a bitmap holds its pixel size; nothing is drawn into it.
namespace AppKit
{
	public partial class NSBitmapImageRep : NSImageRep
	{
	}
}
