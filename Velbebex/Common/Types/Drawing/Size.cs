/*
 * An integer width and height; as a mutable struct, setting a property changes only that copy.
 */
namespace Velbebex.Common.Types.Drawing
{
    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}
