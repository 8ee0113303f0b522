// Stand-in for the macOS framework type CoreGraphics.CGRect, headless.
namespace CoreGraphics
{
	public partial struct CGRect
	{
		public static readonly CGRect Empty;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			Location = new CGPoint (x, y);
			Size = new CGSize (width, height);
		}

		public CGRect (CGPoint location, CGSize size)
		{
			Location = location;
			Size = size;
		}

		public CGPoint Location { get; set; }

		public CGSize Size { get; set; }

		public nfloat X {
			get => Location.X;
			set => Location = new CGPoint (value, Y);
		}

		public nfloat Y {
			get => Location.Y;
			set => Location = new CGPoint (X, value);
		}

		public nfloat Width {
			get => Size.Width;
			set => Size = new CGSize (value, Height);
		}

		public nfloat Height {
			get => Size.Height;
			set => Size = new CGSize (Width, value);
		}

		public nfloat GetMidX ()
		{
			return X + Width / 2;
		}

		public nfloat GetMidY ()
		{
			return Y + Height / 2;
		}

		public override string ToString ()
		{
			return $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
		}
	}
}
