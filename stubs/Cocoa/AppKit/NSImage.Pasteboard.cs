// Stand-in for the macOS framework type AppKit.NSImage, headless: an image holds its representations and can be put on a pasteboard.
using System.Collections.Generic;

namespace AppKit
{
	public partial class NSImage : INSPasteboardWriting
	{
		readonly List<NSImageRep> representations = new List<NSImageRep> ();

		public void AddRepresentation (NSImageRep imageRep)
		{
			representations.Add (imageRep);
		}

		public NSImageRep [] Representations ()
		{
			return representations.ToArray ();
		}
	}
}
