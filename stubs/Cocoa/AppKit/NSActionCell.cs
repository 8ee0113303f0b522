// Stand-in for the macOS framework type AppKit.NSActionCell, headless.
using System;

namespace AppKit
{
	public partial class NSActionCell : NSCell
	{
		public NSActionCell ()
		{
		}

		public NSActionCell (IntPtr handle) : base (handle)
		{
		}
	}
}
