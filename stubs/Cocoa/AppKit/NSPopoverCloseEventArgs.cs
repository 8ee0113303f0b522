// Stand-in for the macOS framework type AppKit.NSPopoverCloseEventArgs, headless.
using Foundation;

namespace AppKit
{
	public partial class NSPopoverCloseEventArgs : NSNotificationEventArgs
	{
		public NSPopoverCloseEventArgs (NSNotification notification) : base (notification)
		{
		}
	}
}
