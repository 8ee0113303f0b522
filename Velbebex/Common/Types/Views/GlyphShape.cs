using System;

namespace Velbebex.Common.Types.Views
{
    /// <summary>
    /// The docking targets a dock glyph offers.
    /// </summary>
    [Flags]
    public enum GlyphShape
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Tabbed = 4,
    }
}
