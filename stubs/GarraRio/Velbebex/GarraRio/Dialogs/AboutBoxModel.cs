// Stand-in for the engine's about-box model: it describes the engine's open device as the stand-in
// knows it, by its USB ids and location; with no device open, none is connected.
namespace Velbebex.GarraRio.Dialogs
{
    public class AboutBoxModel
    {
        public AboutBoxModel()
        {
            var device = Bootstrap.Engine?.Device;
            if (device == null)
                return;
            Connected = !device.IsRecovering;
            DeviceModel = device.Model;
            SerialNumber = device.SerialNumber;
        }

        public bool Connected { get; }

        public string DeviceModel { get; } = string.Empty;

        public string SerialNumber { get; } = string.Empty;

        public string DriverVersion { get; } = string.Empty;

        public bool HasExtendedInfo { get; }

        public bool IsUSBPort { get; }

        public double USBVersion { get; }

        public string Port { get; } = string.Empty;

        public string CalibrationDate { get; } = string.Empty;

        public string HardwareVersion { get; } = string.Empty;

        public string FirmwareVersion { get; } = string.Empty;

        public string FpgaVersion { get; } = string.Empty;
    }
}
