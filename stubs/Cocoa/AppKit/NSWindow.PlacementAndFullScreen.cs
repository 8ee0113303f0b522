// Stand-in for the macOS framework type AppKit.NSWindow, headless: collection behaviour, full screen, opacity and screen position held.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSWindow
	{
		private static nint lastWindowNumber;

		public nint WindowNumber { get; } = ++lastWindowNumber;

		public nfloat AlphaValue { get; set; } = 1;

		/// <summary>The content area, in the window's own coordinates: the whole window, as the headless window has no title bar drawn.</summary>
		public CGRect ContentLayoutRect => new CGRect (0, 0, Frame.Width, Frame.Height);

		/// <summary>A point of the window's coordinates on the screen: the window's frame origin is its place on the screen.</summary>
		public CGPoint ConvertPointToScreen (CGPoint point)
		{
			return new CGPoint (point.X + Frame.X, point.Y + Frame.Y);
		}

		public void SetFrameTopLeftPoint (CGPoint point)
		{
			Frame = new CGRect (point.X, point.Y - Frame.Height, Frame.Width, Frame.Height);
		}

		/// <summary>Toggles between zoomed and not, as the zoom button does.</summary>
		public virtual void Zoom (Foundation.NSObject sender)
		{
			IsZoomed = !IsZoomed;
		}

		/// <summary>The headless host moves no pointer, so a window drag it starts moves nothing.</summary>
		public void PerformWindowDrag (NSEvent theEvent)
		{
		}

		public NSWindowCollectionBehavior CollectionBehavior { get; set; }

		/// <summary>Enters full screen, or leaves it when the window is already full screen: as AppKit does,
		/// the window and its delegate are told before and after, and the style mask says full screen while it is.</summary>
		public virtual void ToggleFullScreen (Foundation.NSObject sender)
		{
			var entering = !StyleMask.HasFlag (NSWindowStyle.FullScreenWindow);
			var will = Foundation.NSNotification.FromName (entering ? "NSWindowWillEnterFullScreenNotification" : "NSWindowWillExitFullScreenNotification", this);
			(entering ? WillEnterFullScreen : WillExitFullScreen)?.Invoke (this, EventArgs.Empty);
			if (entering)
				Delegate?.WillEnterFullScreen (will);
			else
				Delegate?.WillExitFullScreen (will);
			StyleMask ^= NSWindowStyle.FullScreenWindow;
			var did = Foundation.NSNotification.FromName (entering ? "NSWindowDidEnterFullScreenNotification" : "NSWindowDidExitFullScreenNotification", this);
			(entering ? DidEnterFullScreen : DidExitFullScreen)?.Invoke (this, EventArgs.Empty);
			if (entering)
				Delegate?.DidEnterFullScreen (did);
			else
				Delegate?.DidExitFullScreen (did);
		}
	}
}
