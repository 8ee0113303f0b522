/*
 * Exposes device details for the about box, read straight from the model on each access, with no
 * change notice raised for them. It also offers a command that checks for an update.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Dialogs;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Updates;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The about box: the device details the engine gives.
    /// </summary>
    public class AboutBoxViewModel : ViewModelBase
    {
        private readonly AboutBoxModel model;
        private bool checkForUpdatesButtonEnabled = true;

        public AboutBoxViewModel(AboutBoxModel model)
        {
            this.model = model;
            UpdateCheckCommand = new ActionCommand(CheckForUpdates, () => checkForUpdatesButtonEnabled);
        }

        /// <summary>
        /// Checks once for a newer version and offers it in the update dialog.
        /// </summary>
        public ICommand UpdateCheckCommand { get; }

        public bool CheckForUpdatesButtonEnabled
        {
            get => checkForUpdatesButtonEnabled;
            private set => SetProperty(ref checkForUpdatesButtonEnabled, value);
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

        private void CheckForUpdates()
        {
            // The button is disabled before the check, so it stays off afterwards whether or not
            // an update is found; nothing in this class turns it back on.
            CheckForUpdatesButtonEnabled = false;
            var update = UpdateCheck.FindUpdate();
            // When no update is found, nothing is shown.
            if (update == null)
                return;
            // The dialog service is resolved from the container at the moment of use, and the
            // update is shown modally with the installed and new versions as text, the release
            // notes, and null.
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new UpdateDialogViewModel(
                UpdateCheck.InstalledVersion.ToString(), update.Value.Version.ToString(), update.Value.ReleaseNotes, null));
        }
    }
}
