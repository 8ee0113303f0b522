// Stand-in for the macOS framework type AppKit.NSWindow, headless: backing scale, first responder, level, delegate, placement and screen.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSWindow
	{
		/// <summary>There is no screen here: one point is one pixel.</summary>
		public virtual nfloat BackingScaleFactor => 1;

		public NSResponder FirstResponder { get; private set; }

		/// <summary>The host has no Dock: a window is never minimised, so these are never raised.</summary>
		public event EventHandler WillMiniaturize;

		public event EventHandler DidDeminiaturize;

		public virtual NSWindowLevel Level { get; set; }

		public virtual NSWindowDelegate Delegate { get; set; }

		public virtual bool CanBecomeKeyWindow => true;

		public virtual void SetFrameOrigin (CGPoint aPoint)
		{
			Frame = new CGRect (aPoint, Frame.Size);
		}

		/// <summary>Windows here have no depth order beyond shown or not, so a shown window stays shown.</summary>
		public virtual void OrderBack (NSObject sender)
		{
			OrderFront (sender);
		}

		public virtual void ResignKeyWindow ()
		{
		}

		public NSScreen Screen => NSScreen.MainScreen;

		/// <summary>A rectangle in the window's coordinates in the screen's: offset by the window's origin.</summary>
		public CGRect ConvertRectToScreen (CGRect aRect)
		{
			return new CGRect (new CGPoint (aRect.X + Frame.X, aRect.Y + Frame.Y), aRect.Size);
		}

		public virtual bool MakeFirstResponder (NSResponder aResponder)
		{
			if (aResponder != null && !aResponder.BecomeFirstResponder ())
				return false;
			FirstResponder = aResponder;
			return true;
		}
	}
}
