// Stand-in for the macOS framework type CoreAnimation.CATextLayer, headless: it holds its text and font.
using AppKit;
using CoreGraphics;

namespace CoreAnimation
{
	public partial class CATextLayer : CALayer
	{
		public string String { get; set; }

		public NSFont Font { get; private set; }

		public nfloat FontSize { get; set; }

		public CGColor ForegroundColor { get; set; }

		public CATextLayerAlignmentMode TextAlignmentMode { get; set; }

		public void SetFont (NSFont font)
		{
			Font = font;
		}
	}
}
