/*
 * Holds the chosen measurement system and shows it both as one enum value and as three flags, one
 * per system, so a view can bind a toggle to each. The three commands are the only way to change
 * it, since the setter is private.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The measurement system: a command selects each one, and exactly one is selected.
    /// </summary>
    public class SettingsMeasurementSystemViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts at Default, so DefaultModeSelected is true and the other two flags are false
        /// until a command runs.
        /// </summary>
        private MeasurementSystem current = MeasurementSystem.Default;

        public SettingsMeasurementSystemViewModel()
        {
            SelectDefaultCommand = new ActionCommand(() => Current = MeasurementSystem.Default);
            SelectMetricCommand = new ActionCommand(() => Current = MeasurementSystem.Metric);
            SelectImperialCommand = new ActionCommand(() => Current = MeasurementSystem.Imperial);
        }

        public ICommand SelectDefaultCommand { get; }

        public ICommand SelectMetricCommand { get; }

        public ICommand SelectImperialCommand { get; }

        public MeasurementSystem Current
        {
            get => current;
            private set
            {
                // All three flags are raised again after a real change, because a change flips two
                // of them. For example, Default to Metric turns DefaultModeSelected off and
                // MetricModeSelected on. A repeated command raises nothing.
                if (!SetProperty(ref current, value))
                    return;
                RaisePropertyChanged(nameof(DefaultModeSelected));
                RaisePropertyChanged(nameof(MetricModeSelected));
                RaisePropertyChanged(nameof(ImperialModeSelected));
            }
        }

        public bool DefaultModeSelected => current == MeasurementSystem.Default;

        public bool MetricModeSelected => current == MeasurementSystem.Metric;

        public bool ImperialModeSelected => current == MeasurementSystem.Imperial;
    }
}
