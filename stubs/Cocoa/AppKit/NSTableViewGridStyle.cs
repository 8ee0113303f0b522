// Stand-in for the macOS framework type AppKit.NSTableViewGridStyle, headless.
using System;

namespace AppKit
{
	[Flags]
	public enum NSTableViewGridStyle : ulong
	{
		None = 0,
		SolidVerticalLine = 1,
		SolidHorizontalLine = 2,
		DashedHorizontalGridLine = 8,
	}
}
