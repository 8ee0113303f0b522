// Stand-in for the macOS framework type AppKit.NSControl, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSControl
	{
		public virtual bool Highlighted { get; set; }
	}
}
