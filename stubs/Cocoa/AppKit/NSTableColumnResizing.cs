// Stand-in for the macOS framework type AppKit.NSTableColumnResizing, headless.
using System;

namespace AppKit
{
	[Flags]
	public enum NSTableColumnResizing : ulong
	{
		None = 0,
		Autoresizing = 1,
		UserResizingMask = 2,
	}
}
