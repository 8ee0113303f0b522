// Stand-in for the macOS framework type AppKit.NSWindowStyle, headless.
using System;

namespace AppKit
{
	[Flags]
	public enum NSWindowStyle : ulong
	{
		Borderless = 0,
		Titled = 1,
		Closable = 2,
		Miniaturizable = 4,
		Resizable = 8,
		DocModal = 64,
		TexturedBackground = 256,
		FullScreenWindow = 16384,
		FullSizeContentView = 32768
	}
}
