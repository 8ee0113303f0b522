// Stand-in for the macOS framework type AppKit.NSScrollView, headless: its document view is its subview; nothing scrolls.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSScrollView : NSView
	{
		NSView documentView;

		public NSScrollView ()
		{
		}

		public NSScrollView (CGRect frameRect) : base (frameRect)
		{
		}

		public NSScrollView (IntPtr handle) : base (handle)
		{
		}

		public virtual bool HasVerticalScroller { get; set; }

		public virtual bool HasHorizontalScroller { get; set; }

		public virtual bool AutohidesScrollers { get; set; }

		public virtual NSView DocumentView {
			get => documentView;
			set {
				documentView?.RemoveFromSuperview ();
				documentView = value;
				if (value != null)
					AddSubview (value);
			}
		}
	}
}
