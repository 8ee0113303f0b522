// Stand-in for the macOS framework type AppKit.NSColor, headless: red, green, blue and alpha components.
using Foundation;

namespace AppKit
{
	public partial class NSColor : NSObject
	{
		internal NSColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			RedComponent = red;
			GreenComponent = green;
			BlueComponent = blue;
			AlphaComponent = alpha;
		}

		public nfloat RedComponent { get; }

		public nfloat GreenComponent { get; }

		public nfloat BlueComponent { get; }

		public nfloat AlphaComponent { get; }

		public static NSColor Blue => new NSColor (0, 0, 1, 1);
	}
}
