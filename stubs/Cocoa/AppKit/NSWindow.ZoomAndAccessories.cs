// Stand-in for the macOS framework type AppKit.NSWindow, headless: zoom, full screen, titlebar accessories and appearance held as state.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSWindow
	{
		private readonly List<NSTitlebarAccessoryViewController> titlebarAccessories = new List<NSTitlebarAccessoryViewController> ();

		public event EventHandler WillEnterFullScreen;

		public event EventHandler WillExitFullScreen;

		public event EventHandler DidEnterFullScreen;

		public event EventHandler DidExitFullScreen;

		/// <summary>Asked by the close button; a false answer keeps the window open.</summary>
		public Func<NSObject, bool> WindowShouldClose { get; set; }

		public CGSize MinSize { get; set; }

		public NSAppearance Appearance { get; set; }

		public NSWindowTitleVisibility TitleVisibility { get; set; }

		public bool IsZoomed { get; set; }

		public NSTitlebarAccessoryViewController[] TitlebarAccessoryViewControllers => titlebarAccessories.ToArray ();

		public void AddTitlebarAccessoryViewController (NSTitlebarAccessoryViewController childViewController)
		{
			titlebarAccessories.Add (childViewController);
		}

		public void RemoveTitlebarAccessoryViewControllerAtIndex (nint index)
		{
			titlebarAccessories.RemoveAt ((int) index);
		}

		/// <summary>The zoom button: the window toggles between zoomed and not.</summary>
		public virtual void PerformZoom (NSObject sender)
		{
			IsZoomed = !IsZoomed;
		}

		public virtual void SetFrame (CGRect frameRect, bool display)
		{
			Frame = frameRect;
		}
	}
}
