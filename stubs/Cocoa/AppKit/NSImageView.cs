// Stand-in for the macOS framework type AppKit.NSImageView, headless: holds its image.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSImageView : NSControl
	{
		public NSImageView ()
		{
		}

		public NSImageView (CGRect frameRect) : base (frameRect)
		{
		}

		public NSImageView (IntPtr handle) : base (handle)
		{
		}

		public virtual NSImage Image { get; set; }
	}
}
