// Stand-in for the macOS framework type AppKit.NSWindowDelegate, headless: it implements the window delegate protocol.
namespace AppKit
{
	public partial class NSWindowDelegate : INSWindowDelegate
	{
	}
}
