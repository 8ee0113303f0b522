// Stand-in for the macOS framework type AppKit.NSCursor, headless: the system cursors and the cursor stack.
using System.Collections.Generic;
using CoreGraphics;

namespace AppKit
{
	public partial class NSCursor
	{
		static readonly Stack<NSCursor> stack = new Stack<NSCursor> ();

		public NSCursor (NSImage newImage, CGPoint aPoint) : this (newImage)
		{
			HotSpot = aPoint;
		}

		public CGPoint HotSpot { get; }

		public static NSCursor ArrowCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor ClosedHandCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor CrosshairCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor IBeamCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor OpenHandCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor ResizeUpDownCursor { get; } = new NSCursor (new NSImage ());

		public static NSCursor CurrentCursor {
			get {
				lock (stack)
					return stack.Count > 0 ? stack.Peek () : ArrowCursor;
			}
		}

		public void Push ()
		{
			lock (stack)
				stack.Push (this);
		}

		/// <summary>Takes the cursor on top of the stack off it, whichever it is, as AppKit does.</summary>
		public void Pop ()
		{
			lock (stack)
				if (stack.Count > 0)
					stack.Pop ();
		}
	}
}
