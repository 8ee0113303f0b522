// Stand-in for the macOS framework type AppKit.NSTableHeaderCell, headless.
using System;

namespace AppKit
{
	public partial class NSTableHeaderCell : NSTextFieldCell
	{
		public NSTableHeaderCell ()
		{
		}

		public NSTableHeaderCell (IntPtr handle) : base (handle)
		{
		}
	}
}
