/*
 * Holds an update offer's installed and available versions and its release notes for a message
 * window. OK runs the accept action and then finishes; Cancel only finishes; the window closes
 * through the base class's HasFinished. DontDisplayAgain is only stored here; nothing in this
 * class reads it.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Offers a newer version: OK runs the given action (fetching it), Cancel declines; either
    /// finishes the dialog.
    /// </summary>
    public class UpdateDialogViewModel : MessageViewModelBase
    {
        private bool dontDisplayAgain;

        public UpdateDialogViewModel(string installedSoftwareVersion, string availableSoftwareVersion, string releaseNotesMessage, Action accept)
        {
            InstalledSoftwareVersion = installedSoftwareVersion;
            AvailableSoftwareVersion = availableSoftwareVersion;
            ReleaseNotesMessage = releaseNotesMessage;
            OkCommand = new ActionCommand(() =>
            {
                // Once the dialog has finished, a further OK does nothing, so the accept action
                // runs at most once, even after a Cancel.
                if (HasFinished)
                    return;
                accept?.Invoke();
                Finish();
            });
            CancelCommand = new ActionCommand(() => Finish());
        }

        public string InstalledSoftwareVersion { get; }

        public string AvailableSoftwareVersion { get; }

        public string ReleaseNotesMessage { get; }

        public bool DontDisplayAgain
        {
            get => dontDisplayAgain;
            set => SetProperty(ref dontDisplayAgain, value);
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
