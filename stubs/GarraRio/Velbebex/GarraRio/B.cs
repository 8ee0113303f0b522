// Stand-in for the engine object Bootstrap.b() returns; member names are the engine's own. It finds
// one stand-in device for each USB device it is told of, and has one of them open: the first found,
// or the one opened after.
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    public class B
    {
        private readonly List<StandInDevice> devices = new List<StandInDevice>();

        public B()
        {
            bt = new Bt();
        }

        /// <summary>
        /// The device open; null while none is found, or once its recovery failed.
        /// </summary>
        public StandInDevice Device { get; private set; }

        /// <summary>
        /// The devices found, in the order found.
        /// </summary>
        public IReadOnlyList<StandInDevice> Devices
        {
            get
            {
                lock (devices)
                    return devices.ToArray();
            }
        }

        /// <summary>
        /// Raised with each stage of a recovery of the device open.
        /// </summary>
        public event Action<DeviceRecoveryStage> RecoveryStageChanged;

        public Bt bt { get; }

        /// <summary>
        /// A USB device is there: the device open comes back if it is the one recovered; any other
        /// is found, and opened when none is open.
        /// </summary>
        public void DeviceFound(ushort vendorId, ushort productId, uint location)
        {
            StandInDevice device;
            lock (devices)
            {
                device = devices.FirstOrDefault(d => d.Location == location);
                if (device == null)
                {
                    devices.Add(device = new StandInDevice(vendorId, productId, location));
                    device.RecoveryStageChanged += stage => Recovered(device, stage);
                    Device = Device ?? device;
                }
            }
            device.ConnectionFound();
        }

        /// <summary>
        /// A USB device left: the device open is recovered; any other is no longer found.
        /// </summary>
        public void DeviceGone(uint location)
        {
            StandInDevice device;
            lock (devices)
            {
                device = devices.FirstOrDefault(d => d.Location == location);
                if (device != Device)
                    devices.Remove(device);
            }
            if (device != null && device == Device)
                device.ConnectionLost();
        }

        /// <summary>
        /// Opens a device found in place of the one open.
        /// </summary>
        public void Open(StandInDevice device)
        {
            lock (devices)
                if (devices.Contains(device))
                    Device = device;
        }

        /// <summary>
        /// A recovery of the device open is told on; once failed, the device is given up.
        /// </summary>
        private void Recovered(StandInDevice device, DeviceRecoveryStage stage)
        {
            if (device != Device)
                return;
            if (stage == DeviceRecoveryStage.Failed)
                lock (devices)
                {
                    devices.Remove(device);
                    Device = null;
                }
            RecoveryStageChanged?.Invoke(stage);
        }
    }
}
