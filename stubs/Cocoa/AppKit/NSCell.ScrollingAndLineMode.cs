// Stand-in for the macOS framework type AppKit.NSCell, headless: whether it scrolls and keeps to a single line.
namespace AppKit
{
	public partial class NSCell
	{
		public virtual bool Scrollable { get; set; }

		public virtual bool UsesSingleLineMode { get; set; }
	}
}
