/*
 * Holds the on/off state of the phase rulers, changed only through the Enable and Disable commands
 * because the setter is private. The commands have no can-execute check, so they work even while
 * the other options are locked.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// Whether the phase rulers are shown.
    /// </summary>
    public class PhaseRulersEnabledOptionViewModel : ViewModelBase
    {
        private bool enabled;

        public PhaseRulersEnabledOptionViewModel()
        {
            Enable = new ActionCommand(() => Enabled = true);
            Disable = new ActionCommand(() => Enabled = false);
        }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        public bool Enabled
        {
            get => enabled;
            private set
            {
                // SetProperty returns false when the value is unchanged, so a repeated Enable
                // raises nothing, and Disabled is announced only on a real change.
                if (SetProperty(ref enabled, value))
                    RaisePropertyChanged(nameof(Disabled));
            }
        }

        public bool Disabled => !enabled;
    }
}
