// Stand-in for the macOS framework type AppKit.NSKey, headless.
namespace AppKit
{
    /// <summary>
    /// Only a few keys are defined in this stub, while AppKit's enum names many more.
    /// </summary>
    public enum NSKey : ulong
    {
        Comma = 0x2B,
        D0 = 0x1D,
        D1 = 0x12,
        D2 = 0x13,
        D3 = 0x14,
        D4 = 0x15,
        D5 = 0x17,
        D6 = 0x16,
        D7 = 0x1A,
        D8 = 0x1C,
        D9 = 0x19,
        Delete = 0x33,
        Escape = 0x35,
        ForwardDelete = 0x75,
        Keypad0 = 0x52,
        Keypad1 = 0x53,
        Keypad2 = 0x54,
        Keypad3 = 0x55,
        Keypad4 = 0x56,
        Keypad5 = 0x57,
        Keypad6 = 0x58,
        Keypad7 = 0x59,
        Keypad8 = 0x5B,
        Keypad9 = 0x5C,
        KeypadDecimal = 0x41,
        KeypadEnter = 0x4C,
        KeypadMinus = 0x4E,
        KeypadPlus = 0x45,
        Minus = 0x1B,
        Period = 0x2F,
        Return = 0x24,
    }
}
