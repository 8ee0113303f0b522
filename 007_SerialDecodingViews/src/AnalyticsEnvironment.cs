/*
 * Reports platform details for analytics: fixed or null values for character set, Flash, IP and
 * Java, the UI culture's two-letter language, screen size and color depth read once from the main
 * screen at construction, and viewport size read on each call from the main window found through
 * the view locator.
 */
using System.Threading;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace SerialDecodingViews
{
    public class AnalyticsEnvironment : Velbebex.Interfaces.Analytics.IEnvironment
    {

        #region MEMBERS

        private NSWindow _view;

        private uint _screenColorDepth;

        private uint _screenHeight;

        private uint _screenWidth;

        #endregion

        #region CTOR

        public AnalyticsEnvironment()
        {
            var depth = NSScreen.MainScreen.Depth;
            // Only the 24- and 64-bit RGB depths map to their bit counts; every other depth
            // reports 30.
            ScreenColorDepth = (uint)(depth == NSWindowDepth.TwentyfourBitRgb ? 24 :
                depth == NSWindowDepth.SixtyfourBitRgb ? 64 : 30);
            var visibleFrame = NSScreen.MainScreen.VisibleFrame;
            // The cast truncates fractional points, so a visible frame 1439.5 wide reports 1439.
            ScreenWidth = (uint) visibleFrame.Width;
            ScreenHeight = (uint) visibleFrame.Height;
        }

        #endregion


        #region PROPERTIES

        public string CharacterSet
        {
            get { return "UTF-8"; }
        }

        public string FlashVersion
        {
            get { return null; }
        }

        public string IpAddress
        {
            get { return null; }
        }

        public bool? JavaEnabled
        {
            get { return null; }
        }

        public string LanguageCode
        {
            get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        public uint ScreenColorDepth
        {
            get { return _screenColorDepth; }
            private set { _screenColorDepth = value; }
        }

        public uint ScreenHeight
        {
            get { return _screenHeight; }
            private set { _screenHeight = value; }
        }

        public uint ScreenWidth
        {
            get { return _screenWidth; }
            private set { _screenWidth = value; }
        }

        public uint ViewportHeight
        {
            // With no main window yet, the empty rectangle makes this report 0.
            get { return (uint)(GetWindow()?.Frame ?? CGRect.Empty).Height; }
        }

        public uint ViewportWidth
        {
            get { return (uint)(GetWindow()?.Frame ?? CGRect.Empty).Width; }
        }

        #endregion

        #region METHODS

        private NSWindow GetWindow()
        {
            // Caches the first window found; while the locator is unregistered or its main view is
            // not an NSWindow, this stays null and the lookup repeats on the next call.
            if (_view == null)
            {
                if (VelbebexIoC.Default.IsRegistered<IViewLocator>())
                {
                    _view = VelbebexIoC.Default.Resolve<IViewLocator>().MainView as NSWindow;
                }
            }
            return _view;
        }

        #endregion
    }
}
