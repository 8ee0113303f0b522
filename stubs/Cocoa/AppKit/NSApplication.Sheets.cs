// Stand-in for the macOS framework type AppKit.NSApplication, headless: a sheet is a window shown in front of the
// window it is attached to, until it is ended.
using System;

namespace AppKit
{
	public partial class NSApplication
	{
		public void BeginSheet (NSWindow sheet, NSWindow docWindow)
		{
			docWindow?.AddChildWindow (sheet, NSWindowOrderingMode.Above);
			sheet.MakeKeyAndOrderFront (this);
		}

		public void EndSheet (NSWindow sheet)
		{
			sheet.ParentWindow?.RemoveChildWindow (sheet);
			sheet.OrderOut (this);
		}
	}
}
