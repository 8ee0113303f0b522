// Stand-in for the macOS framework type AppKit.NSWindowController, headless: there are no nib files, so a nib name is only held.
using Foundation;

namespace AppKit
{
	public partial class NSWindowController
	{
		public NSWindowController (string windowNibName)
		{
			WindowNibName = windowNibName;
		}

		public NSWindowController (NSCoder coder)
		{
		}

		public string WindowNibName { get; }
	}
}
