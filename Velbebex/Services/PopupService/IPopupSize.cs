namespace Velbebex.Services.PopupService
{
    public interface IPopupSize
    {
        /// <summary>
        /// In the same screen units as the parent's edges, since placement subtracts one from the
        /// other.
        /// </summary>
        int Width { get; }
        int Height { get; }
    }
}
