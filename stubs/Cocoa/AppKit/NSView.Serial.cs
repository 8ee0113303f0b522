// Stand-in for the macOS framework type AppKit.NSView, headless: the identifier is held; with no layout solved, the fitting size is the frame's size.
using CoreGraphics;

namespace AppKit
{
	public partial class NSView
	{
		public virtual string Identifier { get; set; }

		public virtual CGSize FittingSize => Frame.Size;
	}
}
