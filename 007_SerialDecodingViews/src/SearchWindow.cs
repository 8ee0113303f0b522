using AppKit;

namespace SerialDecodingViews
{
    /// <summary>
    /// A window a viewport is torn out into, full screen.
    /// </summary>
    public class SearchWindow : NSWindow
    {
        /// <summary>
        /// Brings the window to the front of the application as the key window.
        /// </summary>
        public void Activate()
        {
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
            MakeKeyAndOrderFront(this);
        }
    }
}
