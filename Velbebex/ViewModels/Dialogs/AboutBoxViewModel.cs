using Velbebex.GarraRio.Dialogs;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The about box: the device details the engine gives.
    /// </summary>
    public class AboutBoxViewModel : ViewModelBase
    {
        private readonly AboutBoxModel model;

        public AboutBoxViewModel(AboutBoxModel model)
        {
            this.model = model;
        }

        public bool Connected => model.Connected;

        public string DeviceModel => model.DeviceModel;

        public string SerialNumber => model.SerialNumber;

        public string DriverVersion => model.DriverVersion;

        public bool HasExtendedInfo => model.HasExtendedInfo;

        public bool IsUSBPort => model.IsUSBPort;

        public double USBVersion => model.USBVersion;

        public string Port => model.Port;

        public string CalibrationDate => model.CalibrationDate;

        public string HardwareVersion => model.HardwareVersion;

        public string FirmwareVersion => model.FirmwareVersion;

        public string FpgaVersion => model.FpgaVersion;
    }
}
