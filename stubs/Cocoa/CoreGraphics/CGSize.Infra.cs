// Stand-in for the macOS framework type CoreGraphics.CGSize, headless: the further constructors the infrastructure views call.
namespace CoreGraphics
{
	public partial struct CGSize
	{
		public CGSize (CGSize size) : this (size.Width, size.Height)
		{
		}

		public CGSize (CGPoint point) : this (point.X, point.Y)
		{
		}

		public CGSize (double width, double height) : this ((nfloat) width, (nfloat) height)
		{
		}
	}
}
