// Stand-in for the macOS framework type AppKit.NSWindow, headless: a titled holder of a view tree; ordering it in and out tells its controller; a window made key resigns when ordered out.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSWindow : NSResponder
	{
		NSView contentView;
		NSViewController contentViewController;

		public NSWindow ()
		{
			ContentView = new NSView ();
			NSApplication.SharedApplication.AddWindow (this);
		}

		public NSWindow (CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) : this ()
		{
			Frame = contentRect;
			StyleMask = aStyle;
		}

		public NSWindow (IntPtr handle) : base (handle)
		{
			ContentView = new NSView ();
			NSApplication.SharedApplication.AddWindow (this);
		}

		public event EventHandler WillClose;

		public virtual string Title { get; set; } = string.Empty;

		public virtual NSWindowStyle StyleMask { get; set; }

		public virtual CGRect Frame { get; set; }

		bool isVisible;

		/// <summary>Setting it orders the window in or out.</summary>
		public bool IsVisible {
			get => isVisible;
			set {
				if (value)
					OrderFront (this);
				else
					OrderOut (this);
			}
		}

		public NSWindowController WindowController { get; set; }

		public virtual NSView ContentView {
			get => contentView;
			set {
				if (contentView != null)
					contentView.ContentWindow = null;
				contentView = value;
				if (value != null) {
					value.RemoveFromSuperview ();
					value.ContentWindow = this;
				}
			}
		}

		public virtual NSViewController ContentViewController {
			get => contentViewController;
			set {
				contentViewController = value;
				if (value != null)
					ContentView = value.View;
			}
		}

		bool isKey;

		public virtual void MakeKeyAndOrderFront (NSObject sender)
		{
			OrderFront (sender);
			isKey = CanBecomeKeyWindow;
		}

		public virtual void OrderFront (NSObject sender)
		{
			if (IsVisible)
				return;
			contentViewController?.ViewWillAppear ();
			isVisible = true;
			contentViewController?.ViewDidAppear ();
		}

		public virtual void OrderOut (NSObject sender)
		{
			if (!IsVisible)
				return;
			contentViewController?.ViewWillDisappear ();
			isVisible = false;
			contentViewController?.ViewDidDisappear ();
			// A key window taken off the screen, closed or not, stops being the key window.
			if (isKey) {
				isKey = false;
				ResignKeyWindow ();
			}
		}

		/// <summary>There is no screen here, so the frame stays where it is.</summary>
		public virtual void Center ()
		{
		}

		public virtual void Close ()
		{
			WillClose?.Invoke (this, EventArgs.Empty);
			OrderOut (this);
		}

		/// <summary>What the window's close button does.</summary>
		public virtual void PerformClose (NSObject sender)
		{
			if (WindowShouldClose != null && !WindowShouldClose (sender))
				return;
			Close ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				NSApplication.SharedApplication.RemoveWindow (this);
			base.Dispose (disposing);
		}
	}
}
