// Stand-in for the macOS framework type AppKit.NSTextView, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSTextView
	{
		public virtual bool AllowsImageEditing { get; set; }
	}
}
