// Stand-in for the macOS framework type AppKit.NSScrollView, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSScrollView
	{
		public virtual NSBorderType BorderType { get; set; }
	}
}
