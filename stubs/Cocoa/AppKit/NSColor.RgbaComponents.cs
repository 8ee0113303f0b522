// Stand-in for the macOS framework type AppKit.NSColor, headless: the basic named colours, colours from RGBA components, the colour space and the fill and stroke setters.
using CoreGraphics;

namespace AppKit
{
	public partial class NSColor
	{
		public static NSColor Clear => new NSColor (0, 0, 0, 0);

		public static NSColor Black => new NSColor (0, 0, 0, 1);

		public static NSColor White => new NSColor (1, 1, 1, 1);

		public static NSColor DarkGray => new NSColor ((nfloat) (1 / 3.0), (nfloat) (1 / 3.0), (nfloat) (1 / 3.0), 1);

		public static NSColor FromRgba (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			return new NSColor (red, green, blue, alpha);
		}

		public static NSColor FromRgba (byte red, byte green, byte blue, byte alpha)
		{
			return new NSColor (red / (nfloat) 255, green / (nfloat) 255, blue / (nfloat) 255, alpha / (nfloat) 255);
		}

		/// <summary>Colours here are all device RGB.</summary>
		public string ColorSpaceName => "NSDeviceRGBColorSpace";

		public NSColorSpace ColorSpace => NSColorSpace.GenericRGBColorSpace;

		public NSColor UsingColorSpace (NSColorSpace colorSpace)
		{
			return this;
		}

		public void GetComponents (out nfloat [] components)
		{
			components = new [] { RedComponent, GreenComponent, BlueComponent, AlphaComponent };
		}

		public CGColor CGColor => new CGColor (RedComponent, GreenComponent, BlueComponent, AlphaComponent);

		public void SetFill ()
		{
		}

		public void SetStroke ()
		{
		}
	}
}
