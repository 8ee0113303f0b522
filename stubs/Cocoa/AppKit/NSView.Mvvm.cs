// Stand-in for the macOS framework type AppKit.NSView, headless: the members the MVVM bindings call.
namespace AppKit
{
	public partial class NSView
	{
		public virtual string ToolTip { get; set; }
	}
}
