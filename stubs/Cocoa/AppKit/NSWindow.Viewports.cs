// Stand-in for the macOS framework type AppKit.NSWindow, headless: collection behaviour, full-screen state, opacity and screen position held.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSWindow
	{
		private bool isFullScreen;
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

		/// <summary>Enters full screen, or leaves it when the window is already full screen.</summary>
		public virtual void ToggleFullScreen (Foundation.NSObject sender)
		{
			if (isFullScreen)
				WillExitFullScreen?.Invoke (this, EventArgs.Empty);
			else
				WillEnterFullScreen?.Invoke (this, EventArgs.Empty);
			isFullScreen = !isFullScreen;
		}
	}
}
