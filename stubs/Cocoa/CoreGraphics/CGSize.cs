// Stand-in for the macOS framework type CoreGraphics.CGSize, headless.
namespace CoreGraphics
{
	public partial struct CGSize
	{
		public static readonly CGSize Empty;

		public CGSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public nfloat Width { get; set; }

		public nfloat Height { get; set; }

		public override string ToString ()
		{
			return $"{{Width={Width}, Height={Height}}}";
		}
	}
}
