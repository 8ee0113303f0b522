// Stand-in for the macOS framework type AppKit.NSButton, headless: the further members the themed buttons call.
using Foundation;

namespace AppKit
{
	public partial class NSButton
	{
		public NSButton (NSCoder coder)
		{
		}

		public virtual string AlternateTitle { get; set; } = string.Empty;

		public virtual bool Bordered { get; set; } = true;

		public virtual NSCellImagePosition ImagePosition { get; set; }
	}
}
