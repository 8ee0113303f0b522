// Stand-in for the macOS framework type Foundation.NSString, headless: drawing text draws nothing.
using AppKit;
using CoreGraphics;

namespace Foundation
{
	public partial class NSString
	{
		public void DrawAtPoint (CGPoint point, NSStringAttributes attributes)
		{
		}
	}
}
