/*
 * Mirrors the native function table as a sequential struct of function pointers. A table pointer
 * read from native memory can be marshalled into it and its entries called.
 */
using System;
using System.Runtime.InteropServices;

namespace Velbebex.Interop.MacOSX
{
    /// <summary>
    /// The USB device interface's function table (IOUSBDeviceInterface), in its order, up to
    /// GetLocationID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceVTable
    {
        /// <summary>
        /// The first four slots match ComVTable, so the same pointer can be read through either
        /// layout.
        /// </summary>
        public IntPtr Reserved;
        public IntPtr QueryInterface;
        public IntPtr AddRef;
        public IntPtr Release;
        /// <summary>
        /// Field order must match the native table exactly; adding, removing or reordering a field
        /// shifts every later slot onto the wrong function.
        /// </summary>
        public IntPtr CreateDeviceAsyncEventSource;
        public IntPtr GetDeviceAsyncEventSource;
        public IntPtr CreateDeviceAsyncPort;
        public IntPtr GetDeviceAsyncPort;
        public IntPtr USBDeviceOpen;
        public IntPtr USBDeviceClose;
        public IntPtr GetDeviceClass;
        public IntPtr GetDeviceSubClass;
        public IntPtr GetDeviceProtocol;
        public IntPtr GetDeviceVendor;
        public IntPtr GetDeviceProduct;
        public IntPtr GetDeviceReleaseNumber;
        public IntPtr GetDeviceAddress;
        public IntPtr GetDeviceBusPowerAvailable;
        public IntPtr GetDeviceSpeed;
        public IntPtr GetNumberOfConfigurations;
        public IntPtr GetLocationID;
    }
}
