// Stand-in for the macOS framework type AppKit.NSImage, headless: an image made from a bitmap keeps its size.
using CoreGraphics;

namespace AppKit
{
	public partial class NSImage
	{
		public NSImage (CGImage cgImage, CGSize size) : this (size)
		{
		}
	}
}
