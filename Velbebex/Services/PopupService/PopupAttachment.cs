namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// The side of the popup that a pointer attaches to its parent; None for no pointer.
    /// </summary>
    public enum PopupAttachment
    {
        None = 0,
        Left,
        Right,
        Top,
        Bottom,
    }
}
