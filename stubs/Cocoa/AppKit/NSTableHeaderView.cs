// Stand-in for the macOS framework type AppKit.NSTableHeaderView, headless.
namespace AppKit
{
	public partial class NSTableHeaderView : NSView
	{
	}
}
