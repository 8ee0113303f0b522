using System.Linq;
using AppKit;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Appearances chosen by the current theme.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Of the appearances given, light first and dark after, the one the current theme draws
        /// in: the first in the light theme, the last in the dark theme.
        /// </summary>
        public static NSAppearance GetThemeArgs(NSAppearance[] appearances)
        {
            return Theme.CurrentTheme == ThemeSetting.Light ? appearances.First() : appearances.Last();
        }
    }
}
