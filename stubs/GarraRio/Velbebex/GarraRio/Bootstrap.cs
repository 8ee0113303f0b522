// Stand-in for the acquisition engine's entry point: it holds one engine over a stand-in device.
using System;

namespace Velbebex.GarraRio
{
    public static class Bootstrap
    {
        private static B engine;

        /// <summary>
        /// Creates the engine and the controller of its stand-in device. A second call replaces
        /// them.
        /// </summary>
        public static void CreateDeviceController()
        {
            engine = new B(new StandInDevice());
        }

        public static B b()
        {
            if (engine == null)
                throw new InvalidOperationException("CreateDeviceController has not been called.");
            return engine;
        }
    }
}
