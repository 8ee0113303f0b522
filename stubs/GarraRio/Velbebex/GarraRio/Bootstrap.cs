// Stand-in for the acquisition engine's entry point: it holds one engine over the stand-in devices
// it finds.
using System;

namespace Velbebex.GarraRio
{
    public static class Bootstrap
    {
        private static B engine;

        /// <summary>
        /// Creates the engine, which has found no device yet. A second call replaces it.
        /// </summary>
        public static void CreateDeviceController()
        {
            engine = new B();
        }

        /// <summary>
        /// The engine once created, else null.
        /// </summary>
        internal static B Engine => engine;

        public static B b()
        {
            if (engine == null)
                throw new InvalidOperationException("CreateDeviceController has not been called.");
            return engine;
        }
    }
}
