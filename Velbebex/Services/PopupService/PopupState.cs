namespace Velbebex.Services.PopupService
{
    public enum PopupState
    {
        /// <summary>
        /// The first value, so a new manager starts hidden.
        /// </summary>
        Hidden,
        Shown,
        PoppedOut,
    }
}
