using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Channels;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// The colours the colour picker offers.
    /// </summary>
    public static class ColorsHelper
    {
        /// <summary>
        /// The standard colours of AppKit's colour class (black, dark grey, grey, light grey,
        /// white, red, orange, yellow, green, cyan, blue, purple, magenta, brown), as sRGB.
        /// </summary>
        public static IEnumerable<Color> CreateColorButtons()
        {
            return new[]
            {
                Color.FromArgb(255, 0, 0, 0), Color.FromArgb(255, 85, 85, 85), Color.FromArgb(255, 128, 128, 128),
                Color.FromArgb(255, 170, 170, 170), Color.FromArgb(255, 255, 255, 255), Color.FromArgb(255, 255, 0, 0),
                Color.FromArgb(255, 255, 128, 0), Color.FromArgb(255, 255, 255, 0), Color.FromArgb(255, 0, 255, 0),
                Color.FromArgb(255, 0, 255, 255), Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 128, 0, 128),
                Color.FromArgb(255, 255, 0, 255), Color.FromArgb(255, 153, 102, 51)
            };
        }

        /// <summary>
        /// The colours the engine gives its input channels.
        /// </summary>
        public static IEnumerable<Color> CreateChannelColorButtons()
        {
            return StandInChannels.Create().Select(channel => Color.FromArgb((int)(channel.Argb >> 24),
                (int)((channel.Argb >> 16) & 0xFF), (int)((channel.Argb >> 8) & 0xFF), (int)(channel.Argb & 0xFF)));
        }
    }
}
