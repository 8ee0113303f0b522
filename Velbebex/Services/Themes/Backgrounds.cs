namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The theme's background colours, by the name the views use.
    /// </summary>
    public static class Backgrounds
    {
        public const ThemeArgs SerialDecoding_Table_Evenrow = ThemeArgs.SerialDecoding_Table_Evenrow;
        public const ThemeArgs SerialDecoding_Table_Oddrow = ThemeArgs.SerialDecoding_Table_Oddrow;
        public const ThemeArgs SerialDecoding_Table_Selected = ThemeArgs.SerialDecoding_Table_Selected;
        public const ThemeArgs Table_Background = ThemeArgs.Table_Background;
    }
}
