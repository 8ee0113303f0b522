/*
 * Holds whether usage statistics are shared, set only by the On and Off commands, and shows the
 * value both as Enabled and as its opposite, Disabled.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// Whether usage statistics are shared: On and Off choose, Enabled and Disabled tell.
    /// </summary>
    public class SettingsUsageStatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts off, so Disabled is true until On runs.
        /// </summary>
        private bool enabled;

        public SettingsUsageStatisticsViewModel()
        {
            On = new ActionCommand(() => Enabled = true);
            Off = new ActionCommand(() => Enabled = false);
        }

        public ICommand On { get; }

        public ICommand Off { get; }

        public bool Enabled
        {
            get => enabled;
            private set
            {
                // Disabled is derived from the field, so it is raised again only when SetProperty
                // reports that Enabled really changed.
                if (SetProperty(ref enabled, value))
                    RaisePropertyChanged(nameof(Disabled));
            }
        }

        public bool Disabled => !enabled;
    }
}
