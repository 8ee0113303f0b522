// Stand-in for the macOS framework type AppKit.NSTableViewDataSource, headless.
using Foundation;

namespace AppKit
{
	public partial interface INSTableViewDataSource
	{
		nint GetRowCount (NSTableView tableView);
	}

	public partial class NSTableViewDataSource : NSObject, INSTableViewDataSource
	{
		public virtual nint GetRowCount (NSTableView tableView)
		{
			// Zero rows here; the Xamarin.Mac base method throws instead.
			return 0;
		}

		public virtual void SortDescriptorsChanged (NSTableView tableView, NSSortDescriptor [] oldDescriptors)
		{
		}
	}
}
