// Stand-in for the macOS framework type CoreGraphics.CGContext, headless: drawing is recorded, not rendered.
namespace CoreGraphics
{
	public partial class CGContext
	{
		public CGInterpolationQuality InterpolationQuality { get; set; }

		public void DrawImage (CGRect rect, CGImage image)
		{
		}
	}
}
