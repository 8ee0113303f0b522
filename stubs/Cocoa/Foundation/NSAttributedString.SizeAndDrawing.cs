// Stand-in for the macOS framework type Foundation.NSAttributedString, headless: measured as the text stand-in measures text, never drawn.
using AppKit;
using CoreGraphics;

namespace Foundation
{
	public partial class NSAttributedString
	{
		public CGSize Size => Value.StringSize (new NSStringAttributes ());

		public void DrawInRect (CGRect rect)
		{
		}
	}
}
