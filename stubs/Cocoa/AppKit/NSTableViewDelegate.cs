// Stand-in for the macOS framework type AppKit.NSTableViewDelegate, headless.
using Foundation;

namespace AppKit
{
	public partial class NSTableViewDelegate : NSObject
	{
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			return null;
		}

		public virtual void SelectionDidChange (NSNotification notification)
		{
		}
	}
}
