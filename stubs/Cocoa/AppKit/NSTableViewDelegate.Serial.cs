// Stand-in for the macOS framework type AppKit.NSTableViewDelegate, headless.
using Foundation;

namespace AppKit
{
	public partial class NSTableViewDelegate
	{
		public virtual void SelectionIsChanging (NSNotification notification)
		{
		}

		public virtual NSTableRowView CoreGetRowView (NSTableView tableView, nint row)
		{
			return null;
		}
	}
}
