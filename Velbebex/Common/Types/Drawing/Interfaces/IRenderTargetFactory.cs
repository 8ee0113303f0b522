namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// Makes a surface to draw on over an image.
    /// </summary>
    public interface IRenderTargetFactory
    {
        IRenderTarget FromImage(IImage image, ScaleFactor scale);
    }
}
