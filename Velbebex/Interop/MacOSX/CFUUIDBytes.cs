using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.Interop.MacOSX
{
    /// <summary>
    /// The 16 bytes of a CoreFoundation UUID, laid out as CFUUIDBytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CFUUIDBytes
    {
        private static readonly Dictionary<CFUUIDBytes, IntPtr> References = new Dictionary<CFUUIDBytes, IntPtr>();

        public byte Byte0, Byte1, Byte2, Byte3, Byte4, Byte5, Byte6, Byte7;
        public byte Byte8, Byte9, Byte10, Byte11, Byte12, Byte13, Byte14, Byte15;

        public CFUUIDBytes(byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7,
            byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15)
        {
            Byte0 = byte0; Byte1 = byte1; Byte2 = byte2; Byte3 = byte3; Byte4 = byte4; Byte5 = byte5; Byte6 = byte6; Byte7 = byte7;
            Byte8 = byte8; Byte9 = byte9; Byte10 = byte10; Byte11 = byte11; Byte12 = byte12; Byte13 = byte13; Byte14 = byte14; Byte15 = byte15;
        }

        /// <summary>
        /// The UUID as a constant reference (CFUUIDRef) for native calls: the bytes in native memory,
        /// one copy for each UUID, kept for the life of the process.
        /// </summary>
        public IntPtr GetRef()
        {
            lock (References)
            {
                if (!References.TryGetValue(this, out var reference))
                {
                    reference = Marshal.AllocHGlobal(Marshal.SizeOf<CFUUIDBytes>());
                    Marshal.StructureToPtr(this, reference, false);
                    References.Add(this, reference);
                }
                return reference;
            }
        }
    }
}
