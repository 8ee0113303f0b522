/*
 * Holds whether the phase rulers wrap, changed only through EnableWrap and DisableWrap, whose
 * can-execute reads IsEnabled as set by the owner. IsWrapDisabled is the inverse and is announced
 * together with IsWrapEnabled.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// Whether the phase rulers repeat past their span.
    /// </summary>
    public class PhaseRulersWrapOptionViewModel : PhaseRulersOptionViewModelBase
    {
        private bool isWrapEnabled;

        public PhaseRulersWrapOptionViewModel()
        {
            EnableWrap = new ActionCommand(() => IsWrapEnabled = true, () => IsEnabled);
            DisableWrap = new ActionCommand(() => IsWrapEnabled = false, () => IsEnabled);
        }

        public ICommand EnableWrap { get; }

        public ICommand DisableWrap { get; }

        public bool IsWrapEnabled
        {
            get => isWrapEnabled;
            private set
            {
                // Nothing is raised when the value is unchanged, so IsWrapDisabled is announced
                // only on a real change.
                if (SetProperty(ref isWrapEnabled, value))
                    RaisePropertyChanged(nameof(IsWrapDisabled));
            }
        }

        public bool IsWrapDisabled => !isWrapEnabled;
    }
}
