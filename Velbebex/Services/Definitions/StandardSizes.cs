namespace Velbebex.Services.Definitions
{
    public static class StandardSizes
    {
        /// <summary>
        /// The scale of every standard size on this platform.
        /// </summary>
        public const double Scale = 1;

        /// <summary>
        /// The narrowest space a small measurement text is fitted into.
        /// </summary>
        public const double MeasurementsSmall = 20;
    }
}
