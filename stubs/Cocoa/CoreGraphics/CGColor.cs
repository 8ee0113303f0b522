// Stand-in for the macOS framework type CoreGraphics.CGColor, headless: a colour's components.
using System.Linq;
using Foundation;

namespace CoreGraphics
{
	public partial class CGColor : NSObject
	{
		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
			: this (CGColorSpace.CreateDeviceRGB (), new [] { red, green, blue, alpha })
		{
		}

		public CGColor (CGColorSpace colorSpace, nfloat [] components)
		{
			ColorSpace = colorSpace;
			Components = components.ToArray ();
		}

		public CGColorSpace ColorSpace { get; }

		public nfloat [] Components { get; }

		public override bool Equals (object obj)
		{
			// Compares components only, while Core Graphics also requires the same colour space.
			return obj is CGColor other && Components.SequenceEqual (other.Components);
		}

		public override int GetHashCode ()
		{
			return Components.Aggregate (17, (hash, c) => hash * 31 + c.GetHashCode ());
		}

		public override string ToString ()
		{
			return "CGColor(" + string.Join (", ", Components) + ")";
		}
	}
}
