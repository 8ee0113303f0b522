// Stand-in for the macOS framework type CoreGraphics.CGColorSpace, headless.
using System;

namespace CoreGraphics
{
	public partial class CGColorSpace : IDisposable
	{
		public static CGColorSpace CreateDeviceRGB ()
		{
			return new CGColorSpace ();
		}

		public void Dispose ()
		{
		}
	}
}
