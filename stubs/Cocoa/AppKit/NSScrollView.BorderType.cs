// Stand-in for the macOS framework type AppKit.NSScrollView, headless: its border type.
namespace AppKit
{
	public partial class NSScrollView
	{
		public virtual NSBorderType BorderType { get; set; }
	}
}
