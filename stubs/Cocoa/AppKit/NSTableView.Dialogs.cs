// Stand-in for the macOS framework type AppKit.NSTableView, headless: the row count, as the data source gives it, and
// whether rows take their heights from their views (stored).
namespace AppKit
{
	public partial class NSTableView
	{
		public virtual nint RowCount => DataSource?.GetRowCount (this) ?? 0;

		public virtual bool UsesAutomaticRowHeights { get; set; }
	}
}
