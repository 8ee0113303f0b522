using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A lost device being recovered: which device, and the stage the engine has reached.
    /// Cancel gives up the recovery through the given action.
    /// </summary>
    public class DeviceLostViewModel : ViewModelBase
    {
        private DeviceRecoveryStage recoveryStage;

        public DeviceLostViewModel(string variant, string serial, string imageId, Action cancel)
        {
            Variant = variant;
            Serial = serial;
            ImageId = imageId;
            Cancel = new ActionCommand(cancel);
        }

        public string Variant { get; }

        public string Serial { get; }

        public string ImageId { get; }

        public DeviceRecoveryStage RecoveryStage
        {
            get => recoveryStage;
            set => SetProperty(ref recoveryStage, value);
        }

        public ICommand Cancel { get; }
    }
}
