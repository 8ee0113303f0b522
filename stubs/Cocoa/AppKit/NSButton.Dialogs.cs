// Stand-in for the macOS framework type AppKit.NSButton, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSButton
	{
		public virtual bool Transparent { get; set; }

		public virtual NSImageScale ImageScaling { get; set; }
	}
}
