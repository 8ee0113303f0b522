// Stand-in for the macOS framework type CoreGraphics.CGPoint, headless: a constructor from doubles, emptiness and adding a size.
namespace CoreGraphics
{
	public partial struct CGPoint
	{
		public CGPoint (double x, double y) : this ((nfloat) x, (nfloat) y)
		{
		}

		public bool IsEmpty => X == 0 && Y == 0;

		public static CGPoint Add (CGPoint point, CGSize size)
		{
			return new CGPoint (point.X + size.Width, point.Y + size.Height);
		}
	}
}
