// Stand-in for the macOS framework type AppKit.NSEvent, headless: mouse events made by the program, and monitors of other applications' events, which never arrive here.
using System;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSEvent
	{
		/// <summary>The host presses the left button alone, which sets no bit of the mask.</summary>
		public nuint ButtonMask => 0;

		public static NSEvent MouseEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint windowNumber, NSGraphicsContext context, nint eventNumber, nint clickCount, float pressure)
		{
			var window = NSApplication.SharedApplication.Windows.FirstOrDefault (w => w.WindowNumber == windowNumber);
			return new NSEvent (type, location, window, clickCount);
		}

		/// <summary>Global monitors see events sent to other applications; the headless host has none, so the handler is never called.</summary>
		public static NSObject AddGlobalMonitorForEventsMatchingMask (NSEventMask mask, Action<NSEvent> handler)
		{
			return new NSObject ();
		}

		/// <summary>A monitor's token stops it when disposed.</summary>
		public static void RemoveMonitor (NSObject eventMonitor)
		{
			eventMonitor?.Dispose ();
		}
	}
}
