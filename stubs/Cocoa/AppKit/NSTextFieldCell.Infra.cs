// Stand-in for the macOS framework type AppKit.NSTextFieldCell, headless: the further members the infrastructure cells call.
namespace AppKit
{
	public partial class NSTextFieldCell
	{
		public virtual NSColor TextColor { get; set; }

		public virtual NSColor BackgroundColor { get; set; }
	}
}
