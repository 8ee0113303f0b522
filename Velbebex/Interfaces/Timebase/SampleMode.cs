using System;

namespace Velbebex.Interfaces.Timebase
{
    /// <summary>
    /// How the device samples: in blocks (none of the flags), streaming, or by equivalent-time
    /// sampling.
    /// </summary>
    [Flags]
    public enum SampleMode
    {
        Block = 0,
        Streaming = 1,
        Ets = 2,
    }
}
