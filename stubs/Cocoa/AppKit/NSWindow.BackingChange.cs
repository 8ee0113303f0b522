// Stand-in for the macOS framework type AppKit.NSWindow, headless: the backing scale never changes, so nothing raises its change event.
using System;

namespace AppKit
{
	public partial class NSWindow
	{
		public event EventHandler DidChangeBackingProperties;
	}
}
