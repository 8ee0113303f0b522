// Stand-in for the macOS framework type AppKit.NSCell, headless: holds the drawing settings it is given.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSCell : NSObject
	{
		public NSCell ()
		{
		}

		public NSCell (IntPtr handle) : base (handle)
		{
		}

		public virtual NSLineBreakMode LineBreakMode { get; set; }

		public virtual bool Wraps { get; set; }
	}
}
