// Stand-in for the macOS framework type AppKit.NSWindow, headless: the further members the infrastructure views call.
using CoreGraphics;

namespace AppKit
{
	public partial class NSWindow
	{
		/// <summary>There is no screen here: one point is one pixel.</summary>
		public virtual nfloat BackingScaleFactor => 1;

		public NSResponder FirstResponder { get; private set; }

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
