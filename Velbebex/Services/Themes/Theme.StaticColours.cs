namespace Velbebex.Services.Themes
{
    public partial class Theme
    {
        /// <summary>
        /// The theme colour that edges an entry field.
        /// </summary>
        public static ThemeArgs Highlight4() => ThemeArgs.Highlight4;

        /// <summary>
        /// The theme colour of a window's background.
        /// </summary>
        public static ThemeArgs WindowBackground() => ThemeArgs.WindowBackgroundColor;
    }
}
