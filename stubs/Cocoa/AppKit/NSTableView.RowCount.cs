// Stand-in for the macOS framework type AppKit.NSTableView, headless: the row count, as the data source gives it.
namespace AppKit
{
	public partial class NSTableView
	{
		public virtual nint RowCount => DataSource?.GetRowCount (this) ?? 0;
	}
}
