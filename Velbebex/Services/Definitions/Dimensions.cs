namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// Sizes of the standard buttons, in points.
    /// </summary>
    public static class Dimensions
    {
        public const int TallButtonHeight = 40;
        public const int LightBoxButtonWidth = 80;
        public const int LightBoxButtonHeight = 60;
        public const int InfoButtonWidth = 20;
        public const int InfoButtonHeight = 20;
    }
}
