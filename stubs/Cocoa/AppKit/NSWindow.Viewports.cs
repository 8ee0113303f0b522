// Stand-in for the macOS framework type AppKit.NSWindow, headless: collection behaviour and full-screen state held.
using System;

namespace AppKit
{
	public partial class NSWindow
	{
		private bool isFullScreen;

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
