/*
 * Exercises USB device discovery and hot-plug events while the device list is a temp file the
 * tests rewrite. The static constructor points IOKIT_USB_DEVICES at that file once per process.
 * Each test writes the file, then bootstraps and resolves from the shared container. The last test
 * bootstraps again inside a collectible load context where IOKit cannot load, and reads that
 * context's own container.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Velbebex.Common.Dal.Connection;
using Velbebex.Interop.MacOSX;
using Velbebex.MVVM.IoC;
using Xunit;

namespace Velbebex.Tests
{
    /// <summary>
    /// USB monitoring through 004's classes over the IOKit stand-in, whose device list is the file
    /// that IOKIT_USB_DEVICES names.
    /// </summary>
    [Collection("Host")]
    public class UsbMonitoringTests
    {
        /// <summary>
        /// The process id in the name keeps concurrent test processes from sharing one list.
        /// </summary>
        private static readonly string DeviceList = Path.Combine(Path.GetTempPath(), $"usb-devices-{Environment.ProcessId}.txt");

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        static UsbMonitoringTests()
        {
            // Set through libc so that native code reading the process environment sees it;
            // overwrite 1 replaces any inherited value.
            setenv("IOKIT_USB_DEVICES", DeviceList, 1);
        }

        [Fact]
        public void CollectionListsTheDevicesInTheList()
        {
            // Hex and decimal fields are both read: 0x1234 and 4660 each give VID 4660, and 0x0001
            // gives PID 1.
            File.WriteAllLines(DeviceList, new[] { "0x1234 0x0001 0x100", "4660 2 512" });
            Bootstrap.RegisterTypes();

            var devices = VelbebexIoC.Default.Resolve<IUsbCollectionProvider>().DeviceCollection;

            Assert.Equal(new[] { "4660:1", "4660:2" }, devices.Select(d => d.VID + ":" + d.PID));
        }

        [Fact]
        public void LineAddedThenRemovedIsOneArrivalThenOneDeparture()
        {
            File.WriteAllLines(DeviceList, new[] { "0x1234 0x0001 0x100" });
            Bootstrap.RegisterTypes();
            var provider = VelbebexIoC.Default.Resolve<IUsbEventsProvider>();
            var events = new BlockingCollection<IUsbEvent>();
            using (provider.UsbEvents.Subscribe(events.Add))
            {
                provider.Start();
                // Gives the started monitor time to see the initial list, so the appended line is
                // seen as a change.
                System.Threading.Thread.Sleep(2000);
                File.AppendAllLines(DeviceList, new[] { "0x1234 0x0003 0x300" });
                Assert.True(events.TryTake(out var arrival, 20000));
                File.WriteAllLines(DeviceList, new[] { "0x1234 0x0001 0x100" });
                Assert.True(events.TryTake(out var departure, 20000));
                // A 500 ms wait with nothing more shows that the add and the remove made exactly
                // one event each.
                Assert.False(events.TryTake(out _, 500));
                provider.Stop();

                Assert.True(arrival.IsArrival && arrival.DeviceInfo.PID == "3");
                Assert.True(departure.IsDeparture && departure.DeviceInfo.PID == "3");
            }
        }

        [Fact]
        public void WithoutIOKitTheEventsProviderUnregistersItself()
        {
            var context = new WithoutIOKit();
            var bootstrap = context.LoadFromAssemblyPath(typeof(Bootstrap).Assembly.Location).GetType(typeof(Bootstrap).FullName);
            bootstrap.GetMethod(nameof(Bootstrap.RegisterTypes)).Invoke(null, null);

            var core = context.LoadFromAssemblyName(typeof(VelbebexIoC).Assembly.GetName());
            var ioC = core.GetType(typeof(VelbebexIoC).FullName);
            var isRegistered = ioC.GetMethod(nameof(VelbebexIoC.IsRegistered));
            var container = ioC.GetProperty(nameof(VelbebexIoC.Default)).GetValue(null);
            // Types are looked up by full name in the context's core copy, because typeof yields
            // the default context's types, which are different types to that container.
            bool Registered(Type type) => (bool)isRegistered.MakeGenericMethod(core.GetType(type.FullName)).Invoke(container, null);

            Assert.False(Registered(typeof(IUsbEventsProvider)));
            Assert.True(Registered(typeof(IUsbCollectionProvider)));
            context.Unload();
        }

        /// <summary>
        /// Fresh copies of 004 and the core, with their own container and monitor, where IOKit
        /// cannot be loaded.
        /// </summary>
        private sealed class WithoutIOKit : AssemblyLoadContext
        {
            public WithoutIOKit() : base(isCollectible: true)
            {
            }

            /// <summary>
            /// Only these two assemblies are loaded fresh; returning null lets every other assembly
            /// resolve from the default context.
            /// </summary>
            protected override Assembly Load(AssemblyName name) =>
                name.Name is "UsbMonitoring" or "Velbebex" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;

            /// <summary>
            /// Any native name containing IOKit fails to load; IntPtr.Zero leaves all other
            /// libraries to the default lookup.
            /// </summary>
            protected override IntPtr LoadUnmanagedDll(string name) =>
                name.Contains("IOKit") ? throw new DllNotFoundException(name) : IntPtr.Zero;
        }
    }
}
