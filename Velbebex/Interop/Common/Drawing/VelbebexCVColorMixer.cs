using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Interop.Common.Drawing
{
    /// <summary>
    /// Registered by the bootstrap with the numbers it is made from; nothing in the code mixes
    /// colours through it yet.
    /// </summary>
    public sealed class VelbebexCVColorMixer : IColorMixer
    {
        private readonly int[] channels;

        public VelbebexCVColorMixer(params int[] channels)
        {
            this.channels = channels;
        }
    }
}
