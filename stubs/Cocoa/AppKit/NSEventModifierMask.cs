// Stand-in for the macOS framework type AppKit.NSEventModifierMask, headless.
using System;

namespace AppKit
{
	[Flags]
	public enum NSEventModifierMask : ulong
	{
		AlphaShiftKeyMask = 1 << 16,
		ShiftKeyMask = 1 << 17,
		ControlKeyMask = 1 << 18,
		AlternateKeyMask = 1 << 19,
		CommandKeyMask = 1 << 20,
		DeviceIndependentModifierFlagsMask = 0xffff0000
	}
}
