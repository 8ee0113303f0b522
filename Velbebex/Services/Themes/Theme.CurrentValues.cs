namespace Velbebex.Services.Themes
{
    public partial class Theme
    {
        /// <summary>
        /// The values of the current theme.
        /// </summary>
        public static Theme CurrentValues => new Theme(CurrentTheme);

        /// <summary>
        /// How long the theme's colour changes take, in seconds: no time came with the code, so
        /// they are at once.
        /// </summary>
        public double AnimationTime => 0;
    }
}
