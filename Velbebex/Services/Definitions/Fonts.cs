/*
 * Constant font sizes. Because they are C# constants, each caller compiles in the literal value,
 * so changing one means rebuilding its callers.
 */
namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// Font sizes in points, before StandardSizes.Scale.
    /// </summary>
    public static class Fonts
    {
        public const double ExtraSmall = 9;
        public const double Small = 10;
        public const double Medium = 12;
        public const double Large = 14;
        public const double ExtraLarge = 18;
        public const double Calculator = 16;
        public const double MeasurementsLarge = 20;
        /// <summary>
        /// Tied to Medium, so changing Medium changes this minimum as well.
        /// </summary>
        public const double MeasurementsLargeMinSize = Medium;
        public const double AutoCompleteListBox = 12;
    }
}
