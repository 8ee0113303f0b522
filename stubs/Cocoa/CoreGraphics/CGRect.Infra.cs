// Stand-in for the macOS framework type CoreGraphics.CGRect, headless: the further members the infrastructure views call.
namespace CoreGraphics
{
	public partial struct CGRect
	{
		public CGRect (double x, double y, double width, double height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height)
		{
		}

		public bool Contains (nfloat x, nfloat y)
		{
			return x >= X && x < X + Width && y >= Y && y < Y + Height;
		}

		public bool Contains (CGPoint point)
		{
			return Contains (point.X, point.Y);
		}
	}
}
