namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// The screen rectangle a popup is placed against, y growing downwards.
    /// </summary>
    public interface IPopupParent
    {
        int Left { get; }
        int Top { get; }
        int Right { get; }
        int Bottom { get; }
    }
}
