// Stand-in for the macOS framework type AppKit.NSPopover, headless: closing a shown popover notifies its observers.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSPopover
	{
		internal event EventHandler DidClose;

		public static partial class Notifications
		{
			public static NSObject ObserveDidClose (NSObject objectToObserve, EventHandler<NSPopoverCloseEventArgs> handler)
			{
				var popover = (NSPopover) objectToObserve;
				EventHandler forward = (sender, e) => handler (sender, new NSPopoverCloseEventArgs (new NSNotification ("NSPopoverDidCloseNotification", popover)));
				popover.DidClose += forward;
				return new NSObserver (() => popover.DidClose -= forward);
			}
		}
	}
}
