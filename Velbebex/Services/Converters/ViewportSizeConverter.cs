namespace Velbebex.Services.Converters
{
    /// <summary>
    /// Scales a length from one extent to another: a value of the first extent becomes the same
    /// share of the second.
    /// </summary>
    public static class ViewportSizeConverter
    {
        public static double Map(double fromExtent, double toExtent, double value)
        {
            return fromExtent == 0 ? 0 : value / fromExtent * toExtent;
        }
    }
}
