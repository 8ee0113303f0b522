// Stand-in for the macOS framework type AppKit.NSTitlebarAccessoryViewController, headless: holds its view and where it sits.
namespace AppKit
{
	public partial class NSTitlebarAccessoryViewController : NSViewController
	{
		public NSLayoutAttribute LayoutAttribute { get; set; }
	}
}
