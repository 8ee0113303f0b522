// Stand-in for the macOS framework type AppKit.NSView, headless: the appearance a view draws in, held as state.
namespace AppKit
{
	public partial class NSView
	{
		public NSAppearance Appearance { get; set; }
	}
}
