// Stand-in for the macOS framework type AppKit.NSPanel, headless: a window.
using System;

namespace AppKit
{
	public partial class NSPanel : NSWindow
	{
		public NSPanel ()
		{
		}

		public NSPanel (IntPtr handle) : base (handle)
		{
		}
	}
}
