namespace Velbebex.Helpers.Measurements
{
    /// <summary>
    /// Resource keys of the measurement views.
    /// </summary>
    public static class MeasurementsLocalisations
    {
        /// <summary>
        /// The image key of a lozenge style's choice.
        /// </summary>
        public static string LozengeStyleToImageIdConverter(string lozengeStyle)
        {
            return "IconsImages.Measurements_LozengeStyle_" + lozengeStyle;
        }
    }
}
