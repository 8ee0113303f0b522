// Stand-in for the macOS framework type CoreAnimation.CACornerMask, headless.
using System;

namespace CoreAnimation
{
    [Flags]
    public enum CACornerMask : ulong
    {
        MinXMinYCorner = 1,
        MaxXMinYCorner = 2,
        MinXMaxYCorner = 4,
        MaxXMaxYCorner = 8,
    }
}
