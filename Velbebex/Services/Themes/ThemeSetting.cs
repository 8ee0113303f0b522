namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The themes the program can show; a theme's colours are stored under "&lt;name&gt;Theme.".
    /// </summary>
    public enum ThemeSetting
    {
        Dark,
        Light,
    }
}
