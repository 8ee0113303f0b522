/*
 * Holds the user name and password typed on the signed-out page and hands them to the sign-in and
 * register callbacks it is given. Both commands are enabled only while the name has a non-blank
 * character and the password is non-empty. Each edit re-raises that field's validity,
 * IsLoginEnabled and both commands' can-execute state.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformLibrary
{
    /// <summary>
    /// Signing in to the waveform library: a user name and password, both needed to sign in;
    /// Register registers them as a new account.
    /// </summary>
    public class AuthControlLoggedOutViewModel : AuthControlViewModelBase
    {
        private string _username = string.Empty;
        private string _password = string.Empty;

        public AuthControlLoggedOutViewModel(Action<string, string> login, Action<string, string> register)
        {
            LoginCommand = new ActionCommand(() => login(Username, Password), () => IsLoginEnabled);
            RegisterCommand = new ActionCommand(() => register(Username, Password), () => IsLoginEnabled);
        }

        public string Username
        {
            get => _username;
            set
            {
                // Null is stored as an empty string, so the validity checks and the callbacks
                // never see null.
                if (SetProperty(ref _username, value ?? string.Empty))
                    Validate(nameof(IsUserNameValid));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (SetProperty(ref _password, value ?? string.Empty))
                    Validate(nameof(IsPasswordValid));
            }
        }

        public bool IsUserNameValid => !string.IsNullOrWhiteSpace(Username);

        /// <summary>
        /// Unlike the user name, a password made only of spaces counts as valid.
        /// </summary>
        public bool IsPasswordValid => !string.IsNullOrEmpty(Password);

        public bool IsLoginEnabled => IsUserNameValid && IsPasswordValid;

        public ActionCommand LoginCommand { get; }

        public ActionCommand RegisterCommand { get; }

        private void Validate(string field)
        {
            RaisePropertyChanged(field);
            RaisePropertyChanged(nameof(IsLoginEnabled));
            // Without these calls, the bound buttons would keep their old enabled state.
            LoginCommand.RaiseCanExecuteChanged();
            RegisterCommand.RaiseCanExecuteChanged();
        }
    }
}
