using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformLibrary
{
    /// <summary>
    /// Signed in to the waveform library: who is signed in, and signing out.
    /// </summary>
    public class AuthControlLoggedInViewModel : AuthControlViewModelBase
    {
        private string _username;

        public AuthControlLoggedInViewModel(Action logout)
        {
            LogoutCommand = new ActionCommand(logout);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public ActionCommand LogoutCommand { get; }
    }
}
