// Stand-in for the macOS framework type AppKit.NSTextView, headless: text with its container.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSTextView : NSText
	{
		public NSTextView ()
		{
		}

		public NSTextView (CGRect frameRect) : base (frameRect)
		{
		}

		public NSTextView (IntPtr handle) : base (handle)
		{
		}

		public virtual NSTextContainer TextContainer { get; set; } = new NSTextContainer ();
	}
}
