/*
 * Finds the main window through the view locator on each call and toggles full screen on it.
 * Nothing happens when the main view is not an NSWindow.
 */
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Viewports;

namespace SerialDecodingViews
{
    /// <summary>
    /// Full-screen mode of the main window, the view locator's main view.
    /// </summary>
    public class FullscreenModeService : IFullscreenModeService
    {
        /// <summary>
        /// Resolved again on each access, so it follows whatever the locator returns at the time.
        /// </summary>
        private static NSWindow MainWindow => VelbebexIoC.Default.Resolve<IViewLocator>().MainView as NSWindow;

        public void ToggleFullscreen()
        {
            MainWindow?.ToggleFullScreen(null);
        }

        public void ExitFullscreen()
        {
            var window = MainWindow;
            // The style mask check stops Exit from entering full screen on a window that is not in
            // full screen.
            if (window != null && window.StyleMask.HasFlag(NSWindowStyle.FullScreenWindow))
                window.ToggleFullScreen(null);
        }
    }
}
