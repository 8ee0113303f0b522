// Stand-in for the macOS framework type AppKit.NSImageView, headless: the scaling rule is held, nothing is drawn.
namespace AppKit
{
	public partial class NSImageView
	{
		public virtual NSImageScale ImageScaling { get; set; }
	}
}
