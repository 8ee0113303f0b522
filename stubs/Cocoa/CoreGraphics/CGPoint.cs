// Stand-in for the macOS framework type CoreGraphics.CGPoint, headless.
namespace CoreGraphics
{
	public partial struct CGPoint
	{
		public static readonly CGPoint Empty;

		public CGPoint (nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}

		public nfloat X { get; set; }

		public nfloat Y { get; set; }

		public override string ToString ()
		{
			return $"{{X={X}, Y={Y}}}";
		}
	}
}
