using System;
using System.Runtime.InteropServices;

namespace Velbebex.Interop.MacOSX
{
    /// <summary>
    /// The IUnknown functions at the start of a plug-in interface's function table.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ComVTable
    {
        public IntPtr Reserved;
        public IntPtr QueryInterface;
        public IntPtr AddRef;
        public IntPtr Release;
    }
}
