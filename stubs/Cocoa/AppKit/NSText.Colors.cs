// Stand-in for the macOS framework type AppKit.NSText, headless: its colours are held, nothing is drawn.
namespace AppKit
{
	public partial class NSText
	{
		public virtual NSColor TextColor { get; set; }

		public virtual NSColor BackgroundColor { get; set; }
	}
}
