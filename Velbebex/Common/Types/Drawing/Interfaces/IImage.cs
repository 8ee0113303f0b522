namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// An image as 8-bit RGBA pixels, rows of Width × 4 bytes.
    /// </summary>
    public interface IImage
    {
        int Width { get; }
        int Height { get; }
        byte[] GetPixelData();
    }
}
