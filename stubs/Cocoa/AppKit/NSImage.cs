// Stand-in for the macOS framework type AppKit.NSImage, headless: keeps the bytes it was made from; nothing is decoded or drawn.
using System.IO;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSImage : NSObject
	{
		public NSImage ()
		{
		}

		public NSImage (CGSize size)
		{
			Size = size;
		}

		public virtual CGSize Size { get; set; }

		public byte[] Data { get; private set; }

		public static NSImage FromStream (Stream stream)
		{
			using (var copy = new MemoryStream ()) {
				stream.CopyTo (copy);
				return new NSImage { Data = copy.ToArray () };
			}
		}
	}
}
