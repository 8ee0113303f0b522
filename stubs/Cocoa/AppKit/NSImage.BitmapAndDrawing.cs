// Stand-in for the macOS framework type AppKit.NSImage, headless: an image made from a bitmap keeps its size.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSImage
	{
		public NSImage (CGImage cgImage, CGSize size) : this (size)
		{
			CGImage = cgImage;
		}

		public NSImage (NSData data)
		{
			Data = data.Bytes;
		}

		public CGImage CGImage { get; private set; }

		public void Draw (CGRect dstSpacePortionRect, CGRect srcSpacePortionRect, NSCompositingOperation op, nfloat requestedAlpha, bool respectContextIsFlipped, NSDictionary hints)
		{
		}
	}
}
