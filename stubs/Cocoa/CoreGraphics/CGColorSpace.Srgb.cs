// Stand-in for the macOS framework type CoreGraphics.CGColorSpace, headless: the sRGB colour space.
namespace CoreGraphics
{
	public partial class CGColorSpace
	{
		public static CGColorSpace CreateSrgb ()
		{
			return new CGColorSpace ();
		}
	}
}
