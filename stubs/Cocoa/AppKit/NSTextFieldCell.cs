// Stand-in for the macOS framework type AppKit.NSTextFieldCell, headless.
using System;

namespace AppKit
{
	public partial class NSTextFieldCell : NSActionCell
	{
		public NSTextFieldCell ()
		{
		}

		public NSTextFieldCell (IntPtr handle) : base (handle)
		{
		}
	}
}
