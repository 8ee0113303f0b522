// Stand-in for the macOS framework type AppKit.NSButton, headless: whether it is transparent and how its image scales.
namespace AppKit
{
	public partial class NSButton
	{
		public virtual bool Transparent { get; set; }

		public virtual NSImageScale ImageScaling { get; set; }
	}
}
