using System;

namespace Velbebex.Services.Themes
{
    [Flags]
    public enum ThemedIconState
    {
        Normal = 0,
        Highlighted = 1,
        Disabled = 2,
        Accented = 4,
    }
}
