// Stand-in for the macOS framework type AppKit.NSTableColumn, headless: an identifier and a width.
using Foundation;

namespace AppKit
{
	public partial class NSTableColumn : NSObject
	{
		public NSTableColumn (string identifier)
		{
			Identifier = identifier;
		}

		public string Identifier { get; set; }

		public nfloat Width { get; set; }
	}
}
