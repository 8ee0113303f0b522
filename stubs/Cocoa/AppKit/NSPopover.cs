// Stand-in for the macOS framework type AppKit.NSPopover, headless: shown or not, with the controller it shows; the text host lists a shown one's view.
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
			NSApplication.SharedApplication.AddPopover (this);
		}

		public void Close ()
		{
			var wasShown = Shown;
			Shown = false;
			NSApplication.SharedApplication.RemovePopover (this);
			if (wasShown)
				DidClose?.Invoke (this, System.EventArgs.Empty);
		}
	}
}
