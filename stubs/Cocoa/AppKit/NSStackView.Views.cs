// Stand-in for the macOS framework type AppKit.NSStackView, headless: the views it stacks.
namespace AppKit
{
	public partial class NSStackView
	{
		public virtual NSView [] Views => ArrangedSubviews;
	}
}
