/*
 * Constant sizes for up/down button groups: heights and widths as doubles, the image and button
 * sizes as ints, and the width scaling factors as floats.
 */
namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// Sizes of the up/down button groups.
    /// </summary>
    public static class UpDownGroupDimensions
    {
        public const double SmallHeight = 20;
        public const double NormalHeight = 30;
        public const double NormalWidth = 60;
        public const int SmallImageHeightAndWidth = 16;
        public const float SingleWidthScaling = 1f;
        public const float DoubleWidthScaling = 2f;
        public const int ButtonWidth = 30;
    }
}
