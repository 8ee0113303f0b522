// Stand-in for a scope device: no hardware is present, so it stands for a USB device found and
// knows only its USB ids and location. When the connection it is told of goes, the engine recovers
// it until the connection comes back or the recovery is cancelled.
using System;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    public class StandInDevice
    {
        public StandInDevice(ushort vendorId, ushort productId, uint location)
        {
            Model = $"{vendorId:x4}:{productId:x4}";
            Location = location;
        }

        /// <summary>
        /// The model: the USB vendor and product ids, in hex.
        /// </summary>
        public string Model { get; }

        /// <summary>
        /// Where the device is plugged in: it stands for the serial number the stand-in has not.
        /// </summary>
        public uint Location { get; }

        public string SerialNumber => $"0x{Location:x}";

        /// <summary>
        /// Raised with each stage of a recovery, on the thread that told of the connection.
        /// </summary>
        public event Action<DeviceRecoveryStage> RecoveryStageChanged;

        public bool IsRecovering { get; private set; }

        /// <summary>
        /// The connection went: the device is lost and searched for. Nothing more while recovering.
        /// </summary>
        public void ConnectionLost()
        {
            if (IsRecovering)
                return;
            IsRecovering = true;
            Report(DeviceRecoveryStage.Lost);
            Report(DeviceRecoveryStage.Searching);
        }

        /// <summary>
        /// The connection came back: a device being recovered is reconnected and reopened.
        /// </summary>
        public void ConnectionFound()
        {
            if (!IsRecovering)
                return;
            Report(DeviceRecoveryStage.Reconnecting);
            Report(DeviceRecoveryStage.Reopening);
            IsRecovering = false;
            Report(DeviceRecoveryStage.Reopened);
        }

        /// <summary>
        /// Gives up a recovery under way, which then fails.
        /// </summary>
        public void CancelRecovery()
        {
            if (!IsRecovering)
                return;
            IsRecovering = false;
            Report(DeviceRecoveryStage.Failed);
        }

        private void Report(DeviceRecoveryStage stage)
        {
            RecoveryStageChanged?.Invoke(stage);
        }
    }
}
