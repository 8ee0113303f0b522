using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public static partial class ThemeColorExtensions
    {
        /// <summary>
        /// The theme colour as the resources give it for the current theme.
        /// </summary>
        public static Color ToResourcedHTMLColour(this ThemeArgs themeArgs)
        {
            var bytes = ResourceColorStringConverter.ToByteArray(GetThemedColor(themeArgs, Theme.CurrentTheme));
            // Three bytes are RGB, fully opaque; four are ARGB.
            return bytes.Length == 3
                ? Color.FromArgb(0xFF, bytes[0], bytes[1], bytes[2])
                : Color.FromArgb(bytes[COLOR_ALPHA_INDEX], bytes[COLOR_RED_INDEX], bytes[COLOR_GREEN_INDEX], bytes[COLOR_BLUE_INDEX]);
        }
    }
}
