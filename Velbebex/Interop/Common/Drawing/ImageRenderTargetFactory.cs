using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Interop.Common.Drawing
{
    /// <summary>
    /// Render targets over images. Headless there are no native colours, so mixing them in leaves
    /// the image as it is.
    /// </summary>
    public sealed class ImageRenderTargetFactory : IRenderTargetFactory
    {
        public IRenderTarget FromImage(IImage image, ScaleFactor scale)
        {
            return new ImageRenderTarget();
        }

        private sealed class ImageRenderTarget : IRenderTarget
        {
            public void MixColorsFromNative(IColorMixer mixer)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
