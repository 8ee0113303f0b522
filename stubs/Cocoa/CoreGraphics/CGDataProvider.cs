// Stand-in for the macOS framework type CoreGraphics.CGDataProvider, headless: it holds the bytes.
using System;

namespace CoreGraphics
{
	public partial class CGDataProvider : IDisposable
	{
		public CGDataProvider (byte [] buffer)
		{
			Buffer = buffer;
		}

		public byte [] Buffer { get; }

		public void Dispose ()
		{
		}
	}
}
