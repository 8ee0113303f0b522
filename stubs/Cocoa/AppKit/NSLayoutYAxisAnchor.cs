// Stand-in for the macOS framework type AppKit.NSLayoutYAxisAnchor, headless.
namespace AppKit
{
	public partial class NSLayoutYAxisAnchor : NSLayoutAnchor<NSLayoutYAxisAnchor>
	{
		internal NSLayoutYAxisAnchor (NSView view, NSLayoutAttribute attribute) : base (view, attribute)
		{
		}
	}
}
