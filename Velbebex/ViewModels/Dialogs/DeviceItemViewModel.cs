using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using VelbebexTechMacDriver;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// One device found, in the choice of a device: what it is, its state, whether it is the one
    /// chosen, and the command that opens it through the given action.
    /// </summary>
    public class DeviceItemViewModel : ViewModelBase
    {
        private bool enabled;
        private DeviceState deviceState;

        public DeviceItemViewModel(string modelNumber, string variant, string serialNumber, string imageResourceId, bool isBetaSupportedDevice, DeviceState deviceState, Action<DeviceItemViewModel> open)
        {
            ModelNumber = modelNumber;
            Variant = variant;
            SerialNumber = serialNumber;
            ImageResourceId = imageResourceId;
            IsBetaSupportedDevice = isBetaSupportedDevice;
            this.deviceState = deviceState;
            OpenDevice = new ActionCommand(() => open(this), () => DeviceState == DeviceState.AVAILABLE);
        }

        public string ModelNumber { get; }

        public string Variant { get; }

        public string SerialNumber { get; }

        public string ImageResourceId { get; }

        public bool IsBetaSupportedDevice { get; }

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public DeviceState DeviceState
        {
            get => deviceState;
            set => SetProperty(ref deviceState, value);
        }

        public ICommand OpenDevice { get; }
    }
}
