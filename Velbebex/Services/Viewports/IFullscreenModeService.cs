namespace Velbebex.Services.Viewports
{
    /// <summary>
    /// Takes the main window into and out of full-screen mode.
    /// </summary>
    public interface IFullscreenModeService
    {
        /// <summary>
        /// Enters full screen, or leaves it when the main window is in full screen.
        /// </summary>
        void ToggleFullscreen();

        void ExitFullscreen();
    }
}
