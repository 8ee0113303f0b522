// Stand-in for the macOS framework type AppKit.NSTextViewDidChangeSelectionEventArgs, headless.
using Foundation;

namespace AppKit
{
	public partial class NSTextViewDidChangeSelectionEventArgs : NSNotificationEventArgs
	{
		public NSTextViewDidChangeSelectionEventArgs (NSNotification notification) : base (notification)
		{
		}
	}
}
