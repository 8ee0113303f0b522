namespace Velbebex.Services.Viewports
{
    /// <summary>
    /// Takes the main window out of full-screen mode.
    /// </summary>
    public interface IFullscreenModeService
    {
        void ExitFullscreen();
    }
}
