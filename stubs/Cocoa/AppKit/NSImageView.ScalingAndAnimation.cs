// Stand-in for the macOS framework type AppKit.NSImageView, headless: how its image scales and whether it animates; nothing is drawn
// or animated.
namespace AppKit
{
	public partial class NSImageView
	{
		public virtual NSImageScale ImageScaling { get; set; }

		public virtual bool Animates { get; set; }
	}
}
