// Stand-in for the macOS framework type CoreGraphics.CGRect, headless.
namespace CoreGraphics
{
	public partial struct CGRect
	{
		public nfloat GetMaxX () => X + Width;

		public nfloat GetMaxY () => Y + Height;
	}
}
