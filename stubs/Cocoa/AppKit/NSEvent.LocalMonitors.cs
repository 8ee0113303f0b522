// Stand-in for the macOS framework type AppKit.NSEvent, headless: local event monitors are held until their token is
// disposed; the host sends them no key events.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	public partial class NSEvent
	{
		static readonly List<(NSEventMask Mask, Func<NSEvent, NSEvent> Handler)> localMonitors = new List<(NSEventMask, Func<NSEvent, NSEvent>)> ();

		public static NSObject AddLocalMonitorForEventsMatchingMask (NSEventMask mask, Func<NSEvent, NSEvent> handler)
		{
			var monitor = (mask, handler);
			lock (localMonitors)
				localMonitors.Add (monitor);
			return new NSObserver (() => {
				lock (localMonitors)
					localMonitors.Remove (monitor);
			});
		}
	}
}
