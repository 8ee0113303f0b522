// Stand-in for the engine's about-box model: the stand-in device has no hardware, so it reports
// no device connected and no device details.
namespace Velbebex.GarraRio.Dialogs
{
    public class AboutBoxModel
    {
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
