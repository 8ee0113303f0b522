// Stand-in for the macOS framework type AppKit.NSWindowController, headless: owns one window.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSWindowController : NSResponder
	{
		NSWindow window;

		public NSWindowController ()
		{
		}

		public NSWindowController (IntPtr handle) : base (handle)
		{
		}

		public NSWindowController (NSWindow window)
		{
			Window = window;
		}

		public virtual NSWindow Window {
			// Only the stored window; AppKit loads an unloaded nib window first.
			get => window;
			set {
				window = value;
				if (value != null)
					value.WindowController = this;
			}
		}

		public virtual void ShowWindow (NSObject sender)
		{
			Window?.MakeKeyAndOrderFront (sender);
		}

		public virtual void Close ()
		{
			Window?.Close ();
		}
	}
}
