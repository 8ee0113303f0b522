/*
 * Switches the waveform library's sign-in control between its two pages and passes the signed-out
 * page's sign-in and register actions through to the library. When the library accepts a sign-in,
 * the user name is copied to the signed-in page, the typed password is cleared and page 1 is
 * shown. Signing out clears the name and shows page 0.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.WaveformLibrary;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformLibrary
{
    /// <summary>
    /// The waveform library's sign-in control: the signed-out page until the account service
    /// accepts a sign-in, then the signed-in page until the user signs out.
    /// </summary>
    public class AuthenticationControlViewModel : ViewModelBase
    {
        private readonly StandInWaveformLibrary _library;
        private int _selectedIndex;
        private bool _waitingOnResult;

        public AuthenticationControlViewModel(StandInWaveformLibrary library)
        {
            _library = library;
            LoggedOut = new AuthControlLoggedOutViewModel(Login, Register);
            LoggedIn = new AuthControlLoggedInViewModel(Logout);
            // The pages are added in this order so that their positions match SelectedIndex:
            // signed-out at 0 and signed-in at 1.
            AuthControlItemSource.Add(LoggedOut);
            AuthControlItemSource.Add(LoggedIn);
        }

        public ObservableCollection<AuthControlViewModelBase> AuthControlItemSource { get; } = new ObservableCollection<AuthControlViewModelBase>();

        public AuthControlLoggedOutViewModel LoggedOut { get; }

        public AuthControlLoggedInViewModel LoggedIn { get; }

        /// <summary>
        /// The page shown: 0 signed out, 1 signed in.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            private set => SetProperty(ref _selectedIndex, value);
        }

        public bool AuthControlVisible => true;

        /// <summary>
        /// Whether a sign-in is being checked.
        /// </summary>
        public bool WaitingOnResult
        {
            get => _waitingOnResult;
            private set => SetProperty(ref _waitingOnResult, value);
        }

        private void Login(string user, string password)
        {
            WaitingOnResult = true;
            // SignIn returns its answer within this call, so WaitingOnResult is true only while it
            // runs. A rejected sign-in leaves the page and the typed password as they were.
            var accepted = _library.SignIn(user, password);
            WaitingOnResult = false;
            if (!accepted)
                return;
            LoggedIn.Username = user;
            // Clearing the password also disables the signed-out page's commands through that
            // page's setter validation.
            LoggedOut.Password = string.Empty;
            SelectedIndex = 1;
        }

        private void Register(string user, string password)
        {
            // A successful registration signs in straight away with the same name and password; a
            // refused one does nothing further.
            if (_library.Register(user, password))
                Login(user, password);
        }

        private void Logout()
        {
            _library.SignOut();
            LoggedIn.Username = null;
            SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                LoggedOut.Dispose();
                LoggedIn.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
