using System;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>
    /// Which button a mouse input is about and what happened to it.
    /// </summary>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4,
        Down = 8,
        Up = 16,
        Move = 32,
        Leave = 64,
    }
}
