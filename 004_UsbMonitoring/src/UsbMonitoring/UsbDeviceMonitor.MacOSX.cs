/*
 * Watches USB devices on macOS through IOKit and publishes arrivals and departures as IUsbEvent
 * values on a Reactive subject. GetInstance hands out one shared instance. TryStart runs Watch on
 * a background task, which registers publish and terminate notifications on that thread's run loop
 * and blocks in it until Stop halts the loop. The static native callbacks route back through the
 * shared instance into ProcessAddedDevices and ProcessRemovedDevices. Both use TryReadDevice to
 * open each service and read its vendor, product and location IDs, and known devices are kept in
 * previousDevices, keyed by location ID and guarded by a lock.
 */
using System;

using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Velbebex.Common.Dal.Connection;
using Velbebex.Common.Dal.Management;
using Velbebex.Interop.MacOSX;

using CoreFoundation;

using System.Reactive.Subjects;

namespace UsbMonitoring {
    internal sealed class UsbDeviceMonitor : System.IDisposable {
        /// <summary>
        /// Lazily created by GetInstance. The static notification callbacks reach the monitor only
        /// through it, since they pass no instance.
        /// </summary>
        private static UsbDeviceMonitor usbDeviceMonitor;

        /// <summary>
        /// Devices already reported, keyed by location ID. Filled by ProcessAddedDevices and pruned
        /// by ProcessRemovedDevices, both of which run on the watcher's run-loop thread.
        /// </summary>
        private readonly Dictionary<uint, UsbInfo> previousDevices = new Dictionary<uint, UsbInfo>();
        private readonly object previousDevicesLock = new object();

        /// <summary>
        /// Port obtained from IOMasterPort in the constructor. It stays 0 if the call fails or the
        /// native library is missing.
        /// </summary>
        private readonly uint masterPort;

        /// <summary>
        /// These three fields are filled from fixed byte tables in the constructor and passed as
        /// identifiers to IOKit's plug-in and QueryInterface calls in TryReadDevice.
        /// </summary>
        private readonly CFUUIDBytes kIOUSBDeviceUserClientTypeID;
        private readonly CFUUIDBytes kIOCFPlugInInterfaceID;
        private readonly CFUUIDBytes kIOUSBDeviceInterfaceID;

        /// <summary>
        /// Set by Watch while its run loop is alive and cleared after the loop exits. Stop tests it
        /// to know whether there is a loop to halt.
        /// </summary>
        private CFRunLoopSource cfRunLoopSource;
        /// <summary>
        /// The loop of the task thread that runs Watch, captured so that Stop can halt it from any
        /// other thread.
        /// </summary>
        private CFRunLoop watchRunLoop;
        /// <summary>
        /// Set before the watch task is scheduled, so a second TryStart returns at once without
        /// starting another watcher.
        /// </summary>
        private bool isWatching = false;

        private readonly ISubject<IUsbEvent> subject = new Subject<IUsbEvent>();

        /// <summary>
        /// Holds the most recent IOKit status recorded by SetLastError. A later call overwrites it,
        /// including with a success code.
        /// </summary>
        private IoReturn lastError;

        // Kept alive for as long as the native notifications may call them.
        private static readonly IoKitNative.DeviceNotificationCallback usbArrivedCallback = AnyUsbArrived;
        private static readonly IoKitNative.DeviceNotificationCallback usbDepartedCallback = AnyUsbDeparted;

        private UsbDeviceMonitor() {
            masterPort = 0;

            try {
                // The status of IOMasterPort is recorded whether it succeeds or fails, so after
                // construction GetLastError reflects this call.
                SetLastError(IoKitNative.IOMasterPort(0, ref masterPort));

                this.kIOUSBDeviceUserClientTypeID = new CFUUIDBytes(
                    0x9d, 0xc7, 0xb7, 0x80,
                    0x9e, 0xc0,
                    0x11, 0xD4,
                    0xa5, 0x4f,
                    0x00, 0x0a, 0x27, 0x05, 0x28, 0x61
                );
                this.kIOCFPlugInInterfaceID = new CFUUIDBytes(
                    0xC2, 0x44, 0xE8, 0x58,
                    0x10, 0x9C,
                    0x11, 0xD4,
                    0x91, 0xD4,
                    0x00, 0x50, 0xE4, 0xC6, 0x42, 0x6F
                );
                this.kIOUSBDeviceInterfaceID = new CFUUIDBytes(
                    0x5c,
                    0x81, 0x87,
                    0xd0,
                    0x9e, 0xf3,
                    0x11, 0xD4,
                    0x8b, 0x45,
                    0x00, 0x0a, 0x27, 0x05, 0x28, 0x61
                );
            } catch (DllNotFoundException) {
                // The interop library could not be loaded. The error code is recorded, and the
                // UUID fields keep their default values.
                SetLastError(IoReturn.Code700);
            }
        }

        /**
        * Get the USB devices that are currently connected.
        */
        internal IList<UsbInfo> GetConnectedDevices()
        {
            // Returns a fresh snapshot and leaves previousDevices untouched. Devices whose
            // location ID is 0 are still included here.
            List<UsbInfo> connectedUsbs = new List<UsbInfo>();
            IntPtr matchingDictionary =
                IoKitNative.IOServiceMatching(NSStringImports.kIOUSBDeviceClassName);

            // The matching dictionary could not be created, so exit.
            if (matchingDictionary == IntPtr.Zero) return connectedUsbs;

            IntPtr iterator = IntPtr.Zero;
            IoReturn status;

            status = IoKitNative.IOServiceGetMatchingServices(
                masterPort,
                matchingDictionary,
                ref iterator
            );

            if (status != IoReturn.Success
                    || !IoKitNative.IOIteratorIsValid(iterator)) {
                return connectedUsbs;
            }

            IntPtr usbService = IntPtr.Zero;
            // IOIteratorNext returns zero once the iterator is exhausted. TryReadDevice releases
            // each service it is given, so the loop does not release them itself.
            while ((usbService = IoKitNative.IOIteratorNext(iterator)) != IntPtr.Zero) {
                UsbInfo usb = null;
                uint locationId = 0;

                if (TryReadDevice(usbService, ref usb, ref locationId))
                    connectedUsbs.Add(usb);
            }

            IoKitNative.IOObjectRelease(iterator);

            return connectedUsbs;
        }

        /// <summary>
        /// Always reports true. Failures inside Watch surface only through GetLastError.
        /// </summary>
        internal bool TryStart() {
            if (isWatching) return true;

            isWatching = true;

            // This has to be a task or it will block the UI.
            Task.Factory.StartNew(Watch);

            return true;
        }

        internal void Stop() {
            if (!isWatching) return;
            if (cfRunLoopSource != null) {
                // The watcher's run loop, not the caller's, is stopped; Watch then removes the source.
                watchRunLoop.Stop();
            }

            isWatching = false;
        }

        /// <summary>
        /// The check and the assignment are not under a lock. The first call constructs the
        /// monitor, which also queries IOMasterPort.
        /// </summary>
        internal static UsbDeviceMonitor GetInstance()
            => (usbDeviceMonitor == null) ? (usbDeviceMonitor = new UsbDeviceMonitor()) : usbDeviceMonitor;

        internal IoReturn GetLastError() => lastError;

        private void SetLastError(IoReturn error) {
            lastError = error;
        }

        internal IObservable<IUsbEvent> GetEvents() => subject;

        /// <summary>
        /// Opens the service's plug-in, queries it for the device interface, reads the vendor,
        /// product and location IDs, and releases everything it acquired. The service handle is
        /// released on every path, so callers must not use it afterwards.
        /// </summary>
        bool TryReadDevice(
            IntPtr service, ref UsbInfo pUsb, ref uint pLocationId) {
                IntPtr pluginInterface = IntPtr.Zero;
                Int32 score = 0;
                IoReturn iKerReturn = IoKitNative.IOCreatePlugInInterfaceForService(
                        service,
                        kIOUSBDeviceUserClientTypeID.GetRef(), kIOCFPlugInInterfaceID.GetRef(), ref pluginInterface,
                        ref score);

                // The service itself is not needed any more.
                bool releaseFailed = IoKitNative.IOObjectRelease(service) != IoReturn.Success;

                // If we can't get the IOCFPlugIn, this means that either the service
                // went away or it is not an IOCFPlugIn. Either way, it pretends the service
                // doesn't exist.
                if (releaseFailed || iKerReturn != IoReturn.Success || pluginInterface == IntPtr.Zero) {
                    return false;
                }

                IntPtr kIOUSBDeviceInterfaceInterface = IntPtr.Zero;

                // The interface pointer points to a pointer to a function table. The inner read
                // fetches that table pointer, and the outer read maps the table into ComVTable.
                ComVTable plugIn = Marshal.PtrToStructure<ComVTable>(Marshal.PtrToStructure<IntPtr>(pluginInterface));

                IoKitNative.PlugInQueryInterfaceHandler iIOCFPlugInInterface =
                    Marshal.GetDelegateForFunctionPointer<IoKitNative.PlugInQueryInterfaceHandler>(plugIn.QueryInterface);

                // Query the plugin interface for the USB device interface.
                int iResult = iIOCFPlugInInterface(pluginInterface, kIOUSBDeviceInterfaceID, ref kIOUSBDeviceInterfaceInterface);

                // Release the plugInInterface because QueryInterface is documented to
                // add a reference. We only want the reference to device.
                Marshal.GetDelegateForFunctionPointer<IoKitNative.IoReleaseHandler>(plugIn.Release)(pluginInterface);

                // The plug-in is already released at this point, so a failed query leaves nothing
                // to clean up.
                if (iResult != 0) {
                    return false;
                }

                DeviceVTable deviceInterface = Marshal.PtrToStructure<DeviceVTable>(Marshal.PtrToStructure<IntPtr>(kIOUSBDeviceInterfaceInterface));

                IoKitNative.IoReleaseHandler ReleaseIOUSBDeviceInterface =
                    Marshal.GetDelegateForFunctionPointer<IoKitNative.IoReleaseHandler>(deviceInterface.Release);

                // Look for the device via the vendor and product IDs.
                bool found = false;
                ushort vid = 0, pid = 0;
                if (Marshal.GetDelegateForFunctionPointer<IoKitNative.GetVendorIdHandler>(deviceInterface.GetDeviceVendor)(kIOUSBDeviceInterfaceInterface, ref vid) == 0
                    && Marshal.GetDelegateForFunctionPointer<IoKitNative.GetProductIdHandler>(deviceInterface.GetDeviceProduct)(kIOUSBDeviceInterfaceInterface, ref pid) == 0) {

                    // The IDs are formatted in decimal. For example, vendor 1234 and product 5678
                    // become "1234:5678". The device counts as found only if the UsbInfo built
                    // from that string reports a non-null VID.
                    pUsb = new UsbInfo(String.Format("{0}:{1}", vid, pid));
                    found = pUsb.VID != null;

                    if (found) {
                        pLocationId = 0;
                        // The return code of this call is not checked. pLocationId starts at 0,
                        // and the callers skip a zero location.
                        Marshal.GetDelegateForFunctionPointer<IoKitNative.GetLocationIdHandler>(deviceInterface.GetLocationID)(kIOUSBDeviceInterfaceInterface, ref pLocationId);
                        pUsb.LocationId = pLocationId;
                    }
                }

                // Release the IOUSBDeviceInterface.
                ReleaseIOUSBDeviceInterface(kIOUSBDeviceInterfaceInterface);

                return found;
        }

        /// <summary>
        /// The refCon is unused (Watch registers IntPtr.Zero). The iterator must be drained here
        /// for IOKit to deliver later arrival notifications.
        /// </summary>
        static void AnyUsbArrived(IntPtr refCon, IntPtr iterator) {
            GetInstance().ProcessAddedDevices(iterator, true);
        }

        /// <summary>
        /// Called with fireEvents false while Watch arms the iterator. That seeds previousDevices
        /// with the devices already present without raising events for them.
        /// </summary>
        protected void ProcessAddedDevices(IntPtr iterator, bool fireEvents = true) {
            if (!IoKitNative.IOIteratorIsValid(iterator)) return;

            // Only add the USB if it doesn't already exist in the list.
            for (IntPtr usbService = IoKitNative.IOIteratorNext(iterator);
                      usbService != IntPtr.Zero;
                      usbService = IoKitNative.IOIteratorNext(iterator)) {

                UsbInfo pUsb = null;
                uint pLocationId = 0;

                // A zero location ID cannot serve as a dictionary key for tracking, so such
                // devices are never added or reported.
                if (TryReadDevice(usbService, ref pUsb, ref pLocationId) && pLocationId != 0) {
                    bool added = false;
                    lock(previousDevicesLock) {
                        if (!previousDevices.Keys.Contains(pLocationId)) {
                            previousDevices.Add(pLocationId, pUsb);
                            added = true;
                        }
                    }

                    // Events are raised outside the lock, so subscribers run without holding
                    // previousDevicesLock.
                    if (added && fireEvents) {
                        subject.OnNext(new UsbEvent(pUsb, true, 0));
                    }
                }
            }
        }

        static void AnyUsbDeparted(IntPtr refCon, IntPtr iterator) {
            GetInstance().ProcessRemovedDevices(iterator, true);
        }

        /// <summary>
        /// The terminated iterator does not say which device left. This method drains it, rescans
        /// all current USB devices, and treats every tracked location missing from the scan as
        /// removed.
        /// </summary>
        protected void ProcessRemovedDevices(IntPtr iterator, bool fireEvents = true) {
            if (!IoKitNative.IOIteratorIsValid(iterator)) return;

            // The iterator returns any stopped services. It has to be drained
            // so that further notifications are delivered.
            int departedCount = 0;
            for (IntPtr departedService = IoKitNative.IOIteratorNext(iterator);
                      departedService != IntPtr.Zero;
                      departedService = IoKitNative.IOIteratorNext(iterator)) {
                departedCount = departedCount + 1;
                IoKitNative.IOObjectRelease(departedService);
            }

            // With fireEvents false (arming from Watch), the rescan still runs even when nothing
            // departed.
            if (departedCount == 0 && fireEvents) return;

            IntPtr usbServices = IntPtr.Zero;

            if (IoKitNative.IOServiceGetMatchingServices(
                masterPort, IoKitNative.IOServiceMatching(NSStringImports.kIOUSBDeviceClassName), ref usbServices)
                != IoReturn.Success
                    || !IoKitNative.IOIteratorIsValid(usbServices)) {
                return;
            }

            List<uint> currentLocationIds = new List<uint>();

            for (IntPtr usbService = IoKitNative.IOIteratorNext(usbServices);
                      usbService != IntPtr.Zero;
                      usbService = IoKitNative.IOIteratorNext(usbServices)) {
                UsbInfo pUsb = null;
                uint pLocationId = 0;

                if (TryReadDevice(usbService, ref pUsb, ref pLocationId)) {
                    if (pLocationId != 0)
                        currentLocationIds.Add(pLocationId);
                }
            }

            IoKitNative.IOObjectRelease(usbServices);

            List<UsbInfo> devicesRemoved = new List<UsbInfo>();
            List<uint> finalLocationIdsRemoved = new List<uint>();

            // For example, if locations 10 and 20 are tracked and the scan finds only 10, then 20
            // is reported and dropped. Keys are collected first because removing entries while
            // enumerating Keys would throw.
            lock(previousDevicesLock) {
                foreach(uint locationId in previousDevices.Keys) {
                    if (!currentLocationIds.Contains(locationId)) {
                        devicesRemoved.Add(previousDevices[locationId]);
                        finalLocationIdsRemoved.Add(locationId);
                    }
                }

                if (finalLocationIdsRemoved.Count > 0) {
                    finalLocationIdsRemoved.ForEach(RemoveDevice);
                }
            }

            if (devicesRemoved.Count > 0 && fireEvents) {
                foreach (UsbInfo usb in devicesRemoved) {
                    subject.OnNext(new UsbEvent(usb, false, 0));
                }
            }
        }

        /// <summary>
        /// Disposing neither stops the watcher nor completes the subject. Callers use Stop for
        /// that.
        /// </summary>
        public void Dispose() { /* do nothing */ }

        /// <summary>
        /// Runs on the task thread started by TryStart and blocks in CFRunLoop.Run until Stop halts
        /// the loop. The source must be on this thread's loop before the notifications are
        /// registered, because callbacks are delivered through it.
        /// </summary>
        private void Watch()
        {
            IntPtr notificationPort = IoKitNative.IONotificationPortCreate(masterPort);
            IntPtr runLoopSourceHandle = IoKitNative.IONotificationPortGetRunLoopSource(notificationPort);

            // Turn it into a CFRunLoopSource and add it to the current run loop.
            watchRunLoop = CFRunLoop.Current;
            cfRunLoopSource = new CFRunLoopSource(runLoopSourceHandle);

            CFRunLoop.Current.AddSource(cfRunLoopSource, CFRunLoop.ModeDefault);

            IntPtr usbDeviceRemoved = IntPtr.Zero;
            IoReturn removeDeviceResult = IoKitNative.IOServiceAddMatchingNotification(
                    notificationPort, NSStringImports.kIOTerminatedNotification,
                    IoKitNative.IOServiceMatching(NSStringImports.kIOUSBDeviceClassName),
                    usbDepartedCallback, IntPtr.Zero, ref usbDeviceRemoved);

            IntPtr usbDeviceAdded = IntPtr.Zero;
            IoReturn result = IoKitNative.IOServiceAddMatchingNotification(
                    notificationPort, NSStringImports.kIOPublishNotification,
                    IoKitNative.IOServiceMatching(NSStringImports.kIOUSBDeviceClassName),
                    usbArrivedCallback, IntPtr.Zero, ref usbDeviceAdded);

            // Check to see whether we were successful in adding the notification. If
            // it failed, then record the error, otherwise arm the iterators.
            if (removeDeviceResult == IoReturn.Success && result == IoReturn.Success) {
                // Arm the iterators.
                ProcessAddedDevices(usbDeviceAdded, false);
                ProcessRemovedDevices(usbDeviceRemoved, false);

                // Run the run loop to start receiving notifications.
                CFRunLoop.Current.Run();
            } else {
                // When both registrations fail, the arrival error is the one recorded.
                if (result != IoReturn.Success) SetLastError(result);
                else SetLastError(removeDeviceResult);
            }

            // The run loop has ended, so stop watching and clean up.
            isWatching = false;
            CFRunLoop.Current.RemoveSource(cfRunLoopSource, CFRunLoop.ModeDefault);
            cfRunLoopSource.Dispose();
            cfRunLoopSource = null;

            IoKitNative.IONotificationPortDestroy(notificationPort);
            IoKitNative.IOObjectRelease(usbDeviceAdded);
            IoKitNative.IOObjectRelease(usbDeviceRemoved);
        }

        /// <summary>
        /// Not locked itself. It is only called from ProcessRemovedDevices while that method holds
        /// previousDevicesLock.
        /// </summary>
        private void RemoveDevice(uint locationId) {
            previousDevices.Remove(locationId);
        }
    }
}
