// Stand-in for the macOS framework type AppKit.NSEvent, headless: the host sends no scroll events, so the scroll delta is none.
namespace AppKit
{
	public partial class NSEvent
	{
		public nfloat DeltaY { get; }
	}
}
