using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformLibrary
{
    /// <summary>
    /// One page of the waveform library's sign-in control.
    /// </summary>
    public abstract class AuthControlViewModelBase : ViewModelBase
    {
    }
}
