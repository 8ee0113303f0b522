// Stand-in for the macOS framework type CoreGraphics.CGImage, headless: a bitmap's size and bytes.
using Foundation;

namespace CoreGraphics
{
	public partial class CGImage : NSObject
	{
		public CGImage (int width, int height, int bitsPerComponent, int bitsPerPixel, int bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapFlags, CGDataProvider provider, nfloat [] decode, bool shouldInterpolate, CGColorRenderingIntent intent)
		{
			Width = width;
			Height = height;
		}

		public nint Width { get; }

		public nint Height { get; }
	}
}
