// Stand-in for the macOS framework type AppKit.NSStringAttributes, headless: the attributes text is measured with.
using Foundation;

namespace AppKit
{
	public partial class NSStringAttributes : NSObject
	{
		public NSFont Font { get; set; }

		public NSColor ForegroundColor { get; set; }
	}
}
