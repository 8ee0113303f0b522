// Stand-in for the macOS CoreFoundation type CFRunLoopSource, headless: a native source whose handle holds its CFRunLoopSourceContext (version 0).
using System;
using System.Runtime.InteropServices;

namespace CoreFoundation
{
    public partial class CFRunLoopSource : IDisposable
    {
        public CFRunLoopSource(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Calls the context's perform with its info, as a loop does for a signalled source.
        /// </summary>
        internal unsafe void Perform()
        {
            var handle = Handle;
            if (handle == IntPtr.Zero) return;
            var info = Marshal.ReadIntPtr(handle, IntPtr.Size);
            var perform = Marshal.ReadIntPtr(handle, 9 * IntPtr.Size);
            if (perform != IntPtr.Zero) ((delegate* unmanaged<IntPtr, void>)perform)(info);
        }

        public void Dispose()
        {
            Handle = IntPtr.Zero;
        }
    }
}
