// Stand-in for the macOS framework type AppKit.NSMutableParagraphStyle, headless: how lines break, stored.
using Foundation;

namespace AppKit
{
	public partial class NSMutableParagraphStyle : NSObject
	{
		public virtual NSLineBreakMode LineBreakMode { get; set; }
	}
}
