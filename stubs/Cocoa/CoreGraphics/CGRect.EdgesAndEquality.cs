// Stand-in for the macOS framework type CoreGraphics.CGRect, headless: a constructor from doubles, edges, equality and containment.
namespace CoreGraphics
{
	public partial struct CGRect
	{
		public CGRect (double x, double y, double width, double height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height)
		{
		}

		public nfloat Left => X;

		public nfloat Right => X + Width;

		public nfloat Top => Y;

		public nfloat Bottom => Y + Height;

		public static bool operator == (CGRect left, CGRect right)
		{
			return left.Location.X == right.Location.X && left.Location.Y == right.Location.Y && left.Size == right.Size;
		}

		public static bool operator != (CGRect left, CGRect right)
		{
			return !(left == right);
		}

		public override bool Equals (object obj)
		{
			return obj is CGRect other && this == other;
		}

		public override int GetHashCode ()
		{
			return (X, Y, Width, Height).GetHashCode ();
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
