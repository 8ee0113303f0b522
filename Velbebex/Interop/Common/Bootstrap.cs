using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Interop.Common.Drawing;
using Velbebex.MVVM.IoC;

namespace Velbebex.Interop.Common
{
    public static class Bootstrap
    {
        /// <summary>
        /// Registers the drawing services the platform bootstrap gives: images of the resources
        /// and render targets over images.
        /// </summary>
        public static void RegisterDrawing()
        {
            VelbebexIoC.Default.Register<IImageFactory, ResourceImageFactory>();
            VelbebexIoC.Default.Register<IRenderTargetFactory, ImageRenderTargetFactory>();
        }
    }
}
