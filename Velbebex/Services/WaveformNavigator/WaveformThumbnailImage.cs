using System;
using System.Collections.Generic;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>
    /// A waveform's samples drawn as a trace, one white pixel a column, on a transparent image of
    /// the given size.
    /// </summary>
    public class WaveformThumbnailImage : IImage
    {
        private readonly IReadOnlyList<double> samples;

        public WaveformThumbnailImage(IReadOnlyList<double> samples, int width, int height)
        {
            this.samples = samples;
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] GetPixelData()
        {
            var pixels = new byte[Width * Height * 4];
            if (samples.Count == 0 || Height == 0)
                return pixels;
            for (var x = 0; x < Width; x++)
            {
                var sample = samples[x * samples.Count / Width];
                var y = (int)Math.Round((1 - sample) / 2 * (Height - 1));
                var offset = (y * Width + x) * 4;
                pixels[offset] = pixels[offset + 1] = pixels[offset + 2] = pixels[offset + 3] = 255;
            }
            return pixels;
        }
    }
}
