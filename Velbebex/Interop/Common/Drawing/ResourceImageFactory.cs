using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Interop.Common.Drawing
{
    /// <summary>
    /// Images of the program's resources. No image resources came with the code, so each is a
    /// blank placeholder.
    /// </summary>
    public sealed class ResourceImageFactory : IImageFactory
    {
        public IImage FromResourceId(string resourceId)
        {
            return new BlankImage(1, 1);
        }
    }
}
