// Stand-in for the macOS framework type AppKit.NSGraphicsContext, headless: one context whose drawing goes nowhere.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; } = new NSGraphicsContext ();

		public CGContext CGContext { get; } = new CGContext ();
	}
}
