// Stand-in for the macOS framework type AppKit.NSLayoutXAxisAnchor, headless.
namespace AppKit
{
	public partial class NSLayoutXAxisAnchor : NSLayoutAnchor<NSLayoutXAxisAnchor>
	{
		internal NSLayoutXAxisAnchor (NSView view, NSLayoutAttribute attribute) : base (view, attribute)
		{
		}
	}
}
