// Stand-in for the macOS framework type CoreGraphics.CGBitmapFlags, headless.
using System;

namespace CoreGraphics
{
    [Flags]
    public enum CGBitmapFlags : uint
    {
        ByteOrderDefault = 0,
        PremultipliedLast = 1,
        Last = 3,
    }
}
