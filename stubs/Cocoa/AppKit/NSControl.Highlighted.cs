// Stand-in for the macOS framework type AppKit.NSControl, headless: whether it is highlighted.
namespace AppKit
{
	public partial class NSControl
	{
		public virtual bool Highlighted { get; set; }
	}
}
