namespace Velbebex.Interop.Common
{
    public static class Bootstrap
    {
        /// <summary>
        /// Registers the drawing services the platform bootstrap gives; none of them came with the
        /// code, so there is nothing to register yet.
        /// </summary>
        public static void RegisterDrawing()
        {
        }
    }
}
