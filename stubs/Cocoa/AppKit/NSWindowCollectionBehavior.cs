// Stand-in for the macOS framework type AppKit.NSWindowCollectionBehavior, headless.
using System;

namespace AppKit
{
	[Flags]
	public enum NSWindowCollectionBehavior : ulong
	{
		Default = 0,
		FullScreenPrimary = 1 << 7
	}
}
