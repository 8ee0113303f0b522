// Stand-in for the macOS framework type AppKit.NSCell, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSCell
	{
		public virtual bool Scrollable { get; set; }

		public virtual bool UsesSingleLineMode { get; set; }
	}
}
