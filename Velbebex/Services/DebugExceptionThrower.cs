using System;
using System.Threading;

namespace Velbebex.Services
{
    /// <summary>
    /// Crashes the program on purpose, to try the crash reporter.
    /// </summary>
    public static class DebugExceptionThrower
    {
        public static void ThrowOnMain()
        {
            throw new InvalidOperationException("Crash requested on the main thread.");
        }

        public static void ThrowOnBackground()
        {
            new Thread(() => throw new InvalidOperationException("Crash requested on a background thread.")) { IsBackground = true }.Start();
        }
    }
}
