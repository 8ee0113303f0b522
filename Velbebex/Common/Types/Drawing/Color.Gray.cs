namespace Velbebex.Common.Types.Drawing
{
    public partial struct Color
    {
        /// <summary>
        /// Opaque mid grey.
        /// </summary>
        public static Color Gray => FromArgb(255, 128, 128, 128);
    }
}
