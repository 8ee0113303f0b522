using System;

namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// A surface drawn on over an image.
    /// </summary>
    public interface IRenderTarget : IDisposable
    {
        /// <summary>
        /// Mixes the platform's colours into the image, through the given mixer or the
        /// platform's own when none is given.
        /// </summary>
        void MixColorsFromNative(IColorMixer mixer);
    }
}
