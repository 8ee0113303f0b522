// Stand-in for the macOS framework type AppKit.NSImageView, headless: the members the dialogs call; nothing is drawn
// or animated.
namespace AppKit
{
	public partial class NSImageView
	{
		public virtual NSImageScale ImageScaling { get; set; }

		public virtual bool Animates { get; set; }
	}
}
