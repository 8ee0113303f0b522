/*
 * Keeps two independent on/off choices, automatic updates and early access, and each is changed
 * only through its pair of commands. For each choice it also gives one flag per button: the On
 * flag equals the choice and the Off flag is its opposite, so a view can mark which button is set.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// Whether the program checks for updates, and whether it takes early-access versions: each
    /// has an On and an Off command, and the button of the current choice is the one set.
    /// </summary>
    public class SettingsUpdateCheckViewModel : ViewModelBase
    {
        /// <summary>
        /// Updates start on and early access starts off, so at first the AutoUpdates On flag and
        /// the EarlyAccess Off flag are the true ones.
        /// </summary>
        private bool autoUpdates = true;
        private bool earlyAccess;

        public SettingsUpdateCheckViewModel()
        {
            AutoUpdatesOn = new ActionCommand(() => AutoUpdates = true);
            AutoUpdatesOff = new ActionCommand(() => AutoUpdates = false);
            EarlyAccessOn = new ActionCommand(() => EarlyAccess = true);
            EarlyAccessOff = new ActionCommand(() => EarlyAccess = false);
        }

        public ICommand AutoUpdatesOn { get; }

        public ICommand AutoUpdatesOff { get; }

        public ICommand EarlyAccessOn { get; }

        public ICommand EarlyAccessOff { get; }

        public bool AutoUpdates
        {
            get => autoUpdates;
            private set
            {
                // Both button flags are derived from the field, so both are raised again only
                // after a real change; a repeated On or Off raises nothing.
                if (!SetProperty(ref autoUpdates, value))
                    return;
                RaisePropertyChanged(nameof(AutoUpdateOnButtonEnabled));
                RaisePropertyChanged(nameof(AutoUpdateOffButtonEnabled));
            }
        }

        public bool EarlyAccess
        {
            get => earlyAccess;
            private set
            {
                if (!SetProperty(ref earlyAccess, value))
                    return;
                RaisePropertyChanged(nameof(EarlyAccessOnButtonEnabled));
                RaisePropertyChanged(nameof(EarlyAccessOffButtonEnabled));
            }
        }

        /// <summary>
        /// Despite the name, this is true for the button of the current choice: with updates on,
        /// this flag is true and the Off flag is false.
        /// </summary>
        public bool AutoUpdateOnButtonEnabled => autoUpdates;

        public bool AutoUpdateOffButtonEnabled => !autoUpdates;

        public bool EarlyAccessOnButtonEnabled => earlyAccess;

        public bool EarlyAccessOffButtonEnabled => !earlyAccess;
    }
}
