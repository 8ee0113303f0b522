// Stand-in for the macOS framework type AppKit.NSPasteboard, headless: the general pasteboard holds what is
// put on it, each item under its type, until its contents are cleared.
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public partial class NSPasteboard : NSObject
	{
		readonly List<(string Type, object Item)> items = new List<(string, object)> ();

		public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard ();

		public static string NSPasteboardTypeString => "public.utf8-plain-text";

		public static string NSPasteboardTypeTIFF => "public.tiff";

		/// <summary>The types held, in the order they were put on.</summary>
		public string [] Types => items.Select (i => i.Type).ToArray ();

		public nint ClearContents ()
		{
			items.Clear ();
			return 0;
		}

		public bool SetStringForType (string str, string type)
		{
			items.RemoveAll (i => i.Type == type);
			items.Add ((type, str));
			return true;
		}

		public string GetStringForType (string dataType)
		{
			return HostItem (dataType) as string;
		}

		/// <summary>An image is written as TIFF, as AppKit writes it.</summary>
		public bool WriteObjects (INSPasteboardWriting [] objects)
		{
			foreach (var image in objects.OfType<NSImage> ())
				items.Add ((NSPasteboardTypeTIFF, image));
			return true;
		}

		/// <summary>What is held under the type, for the text host's paste; null with nothing.</summary>
		internal object HostItem (string type)
		{
			return items.FirstOrDefault (i => i.Type == type).Item;
		}
	}
}
