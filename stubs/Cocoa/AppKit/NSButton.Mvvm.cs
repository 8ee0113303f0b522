// Stand-in for the macOS framework type AppKit.NSButton, headless: the members the MVVM bindings call.
namespace AppKit
{
	public partial class NSButton
	{
		public virtual NSImage Image { get; set; }
	}
}
