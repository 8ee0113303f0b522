// Stand-in for the macOS framework type AppKit.NSTextFieldCell, headless: its text and background colours.
namespace AppKit
{
	public partial class NSTextFieldCell
	{
		public virtual NSColor TextColor { get; set; }

		public virtual NSColor BackgroundColor { get; set; }
	}
}
