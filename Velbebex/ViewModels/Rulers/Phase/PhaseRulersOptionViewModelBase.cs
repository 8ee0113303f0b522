using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// A phase ruler option: it can be changed only while its owner enables it.
    /// </summary>
    public abstract class PhaseRulersOptionViewModelBase : ViewModelBase
    {
        private bool isEnabled;

        public bool IsEnabled
        {
            get => isEnabled;
            internal set => SetProperty(ref isEnabled, value);
        }
    }
}
