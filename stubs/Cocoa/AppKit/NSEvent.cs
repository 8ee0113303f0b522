// Stand-in for the macOS framework type AppKit.NSEvent, headless: the host makes these for its clicks.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSEvent : NSObject
	{
		internal NSEvent (NSEventType type, CGPoint locationInWindow, NSWindow window, nint clickCount)
		{
			Type = type;
			LocationInWindow = locationInWindow;
			Window = window;
			ClickCount = clickCount;
		}

		public NSEventType Type { get; }

		public CGPoint LocationInWindow { get; }

		public NSWindow Window { get; }

		public nint ClickCount { get; }
	}
}
