// Stand-in for the macOS framework type AppKit.NSTextStorage, headless: the text of a text view with its attributes.
using Foundation;

namespace AppKit
{
	public partial class NSTextStorage : NSMutableAttributedString
	{
		public NSTextStorage (string str) : base (str)
		{
		}
	}
}
