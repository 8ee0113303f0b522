// Stand-in for the macOS framework type AppKit.NSText, headless: alignment, rich text, font panel use and font.
namespace AppKit
{
	public partial class NSText
	{
		public virtual NSTextAlignment Alignment { get; set; }

		public virtual bool RichText { get; set; } = true;

		public virtual bool UsesFontPanel { get; set; }

		public virtual NSFont Font { get; set; }
	}
}
