// Stand-in for the macOS framework type AppKit.NSEventMask, headless: one bit per event type.
using System;

namespace AppKit
{
	[Flags]
	public enum NSEventMask : ulong
	{
		LeftMouseDown = 1 << 1,
		LeftMouseUp = 1 << 2,
		RightMouseDown = 1 << 3,
		RightMouseUp = 1 << 4,
		MouseMoved = 1 << 5,
		LeftMouseDragged = 1 << 6,
		RightMouseDragged = 1 << 7,
		MouseEntered = 1 << 8,
		MouseExited = 1 << 9,
		KeyDown = 1 << 10,
		KeyUp = 1 << 11
	}
}
