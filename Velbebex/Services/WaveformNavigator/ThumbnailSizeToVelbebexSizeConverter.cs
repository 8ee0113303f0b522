using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>
    /// The size in points a thumbnail of each size takes.
    /// </summary>
    public static class ThumbnailSizeToVelbebexSizeConverter
    {
        public static Size Convert(ThumbnailSize size)
        {
            switch (size)
            {
                case ThumbnailSize.Small:
                    return new Size(120, 80);
                case ThumbnailSize.Large:
                    return new Size(240, 160);
                default:
                    return new Size(180, 120);
            }
        }
    }
}
