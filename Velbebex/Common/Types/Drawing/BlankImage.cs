using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A fully transparent image: the placeholder for art that did not come with the code.
    /// </summary>
    public class BlankImage : IImage
    {
        public BlankImage(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public byte[] GetPixelData() => new byte[Width * Height * 4];
    }
}
