namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Theme colours named by what they colour.
    /// </summary>
    public static class ThemeArgsExtensions
    {
        extension(ThemeArgs theme)
        {
            /// <summary>
            /// The background of an options panel's scrolling content.
            /// </summary>
            public ThemeArgs ScrollViewContentThemeArgs => ThemeArgs.OptionsPanelBackground;
        }
    }
}
