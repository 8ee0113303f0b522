/*
 * Declares the IOKit entry points and function-pointer shapes used to find USB devices and be told
 * when they appear or go away. The usual path starts with IOMasterPort, whose port goes to
 * IONotificationPortCreate. IOServiceMatching then builds a matching dictionary from one of the
 * class names, which IOServiceAddMatchingNotification registers under one of the notification
 * names. The callback later receives an iterator to walk with IOIteratorNext, and each object it
 * yields is released with IOObjectRelease.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace UsbMonitoring
{
    internal static class IoKitNative
    {
        /// <summary>
        /// This is an absolute framework path, so the library resolves only on macOS.
        /// </summary>
        private const string IoKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";
        internal const string UsbDeviceClassName = "IOUSBDevice";
        internal const string UsbInterfaceClassName = "IOUSBInterface";
        internal const string FirstMatchNotificationName = "IOServiceFirstMatch";
        internal const string TerminateNotificationName = "IOServiceTerminate";

        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        [DllImport(IoKitLibrary)]
        internal static extern IoReturn IOMasterPort(uint bootstrapPort, ref uint masterPort);

        [DllImport(IoKitLibrary)]
        internal static extern IntPtr IONotificationPortCreate(uint masterPort);

        [DllImport(IoKitLibrary)]
        internal static extern void IONotificationPortDestroy(IntPtr notificationPort);

        [DllImport(IoKitLibrary)]
        internal static extern IntPtr IONotificationPortGetRunLoopSource(IntPtr notificationPort);

        /// <summary>
        /// The class-name string is marshalled as a null-terminated 8-bit string, the C char
        /// pointer form that IOKit takes.
        /// </summary>
        [DllImport(IoKitLibrary)]
        internal static extern IntPtr IOServiceMatching([MarshalAs(UnmanagedType.LPStr)] string className);

        [DllImport(IoKitLibrary)]
        internal static extern IoReturn IOServiceGetMatchingServices(uint masterPort, IntPtr matching, ref IntPtr iterator);

        [DllImport(IoKitLibrary)]
        internal static extern IntPtr IOIteratorNext(IntPtr iterator);

        [DllImport(IoKitLibrary)]
        internal static extern void IOIteratorReset(IntPtr iterator);

        /// <summary>
        /// A bool return marshals by default as a 4-byte integer, so any nonzero native result
        /// reads as true.
        /// </summary>
        [DllImport(IoKitLibrary)]
        internal static extern bool IOIteratorIsValid(IntPtr iterator);

        [DllImport(IoKitLibrary)]
        internal static extern IoReturn IOObjectRelease(IntPtr obj);

        [DllImport(IoKitLibrary)]
        internal static extern IoReturn IOCreatePlugInInterfaceForService(IntPtr service, IntPtr pluginType, IntPtr interfaceType, ref IntPtr plugInInterface, ref int pluginInterfaceScore);

        /// <summary>
        /// The callback delegate passed here must stay referenced from managed code for as long as
        /// notifications can arrive. Otherwise the garbage collector may free it while IOKit still
        /// holds its function pointer.
        /// </summary>
        [DllImport(IoKitLibrary)]
        internal static extern IoReturn IOServiceAddMatchingNotification(IntPtr notifyPort, [MarshalAs(UnmanagedType.LPStr)] string notificationType, IntPtr matching, DeviceNotificationCallback callback, IntPtr refCon, ref IntPtr notification);

        /// <summary>
        /// Each handler below takes the interface pointer as self, the shape of a function slot in
        /// an IOKit plug-in table. Its ref parameters receive the value that the native side
        /// writes.
        /// </summary>
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate int PlugInQueryInterfaceHandler(IntPtr self, Velbebex.Interop.MacOSX.CFUUIDBytes interfaceId, ref IntPtr result);
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate IoReturn IoReleaseHandler(IntPtr self);
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate IoReturn GetVendorIdHandler(IntPtr self, ref UInt16 vendorId);
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate IoReturn GetProductIdHandler(IntPtr self, ref UInt16 productId);
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate IoReturn GetLocationIdHandler(IntPtr self, ref UInt32 locationId);
        [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
        internal delegate void DeviceNotificationCallback(IntPtr refCon, IntPtr iterator);
    }
}
