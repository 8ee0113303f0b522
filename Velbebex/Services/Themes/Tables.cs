namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The theme's table text colours, by the name the views use.
    /// </summary>
    public static class Tables
    {
        public const ThemeArgs SerialDecoding_FontsColors_Normal = ThemeArgs.SerialDecoding_FontsColors_Normal;
        public const ThemeArgs SerialDecoding_FontsColors_Selected = ThemeArgs.SerialDecoding_FontsColors_Selected;
        public const ThemeArgs SerialDecoding_FontsColors_Error = ThemeArgs.SerialDecoding_FontsColors_Error;
    }
}
