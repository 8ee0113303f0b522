// Stand-in for the macOS framework type AppKit.NSTableView, headless: the spacing between cells and the automatic row heights setting are held, nothing is laid out.
using CoreGraphics;

namespace AppKit
{
	public partial class NSTableView
	{
		public virtual CGSize IntercellSpacing { get; set; } = new CGSize (3, 2);

		public virtual bool UsesAutomaticRowHeights { get; set; }
	}
}
