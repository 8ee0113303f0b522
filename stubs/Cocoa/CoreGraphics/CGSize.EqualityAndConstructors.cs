// Stand-in for the macOS framework type CoreGraphics.CGSize, headless: equality, addition and further constructors.
namespace CoreGraphics
{
	public partial struct CGSize
	{
		public static bool operator == (CGSize left, CGSize right)
		{
			return left.Width == right.Width && left.Height == right.Height;
		}

		public static CGSize operator + (CGSize left, CGSize right)
		{
			return new CGSize (left.Width + right.Width, left.Height + right.Height);
		}

		public static bool operator != (CGSize left, CGSize right)
		{
			return !(left == right);
		}

		public override bool Equals (object obj)
		{
			return obj is CGSize other && this == other;
		}

		public override int GetHashCode ()
		{
			return (Width, Height).GetHashCode ();
		}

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
