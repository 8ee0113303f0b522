// Stand-in for the macOS framework type AppKit.NSPopover, headless: shown or not, with the controller it shows.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSPopover : NSResponder
	{
		public NSPopoverBehavior Behavior { get; set; }

		public bool Animates { get; set; } = true;

		public CGSize ContentSize { get; set; }

		public NSViewController ContentViewController { get; set; }

		public bool Shown { get; private set; }

		public void Show (CGRect relativePositioningRect, NSView positioningView, NSRectEdge preferredEdge)
		{
			Shown = true;
		}

		public void Close ()
		{
			var wasShown = Shown;
			Shown = false;
			if (wasShown)
				DidClose?.Invoke (this, System.EventArgs.Empty);
		}
	}
}
