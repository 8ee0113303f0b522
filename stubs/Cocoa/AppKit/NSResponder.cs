// Stand-in for the macOS framework type AppKit.NSResponder, headless: event methods that do nothing by default.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSResponder : NSObject
	{
		public NSResponder ()
		{
		}

		public NSResponder (IntPtr handle) : base (handle)
		{
		}

		public virtual void MouseDown (NSEvent theEvent)
		{
		}

		public virtual void MouseUp (NSEvent theEvent)
		{
		}

		public virtual void RightMouseDown (NSEvent theEvent)
		{
		}

		public virtual void MouseEntered (NSEvent theEvent)
		{
		}

		public virtual void MouseExited (NSEvent theEvent)
		{
		}
	}
}
