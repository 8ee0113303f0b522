// Stand-in for the macOS framework type AppKit.NSView, headless: the request to update constraints is held.
namespace AppKit
{
	public partial class NSView
	{
		public virtual bool NeedsUpdateConstraints { get; set; }
	}
}
