using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// A point of a rectangle: its left or right edge (or the middle when neither or both are
    /// set) and its top or bottom edge (or the middle when neither is set).
    /// </summary>
    [Flags]
    public enum PopupRelation
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        CenterX = 16,
        CenterY = 32,
        Center = CenterX | CenterY,
        Centre = Center,
        Above = Top,
        Below = Bottom,
        TopLeft = Top | Left,
        BottomLeft = Bottom | Left,
    }
}
