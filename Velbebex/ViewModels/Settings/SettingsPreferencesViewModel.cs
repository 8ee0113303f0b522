/*
 * Groups the five sections of the preferences tab. Each section is created once with the tab and
 * kept for its whole life, since the properties have no setters.
 */
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The preferences tab of the settings options panel: its sections, top to bottom.
    /// </summary>
    public class SettingsPreferencesViewModel : ViewModelBase
    {
        /// <summary>
        /// Each section is its own view model with its own state; this class only holds them and
        /// adds no behaviour.
        /// </summary>
        public SettingsStartUpSettingsViewModel SettingsStartupSettingsViewModel { get; } = new SettingsStartUpSettingsViewModel();

        public SettingsUsageStatisticsViewModel SettingsUsageStatisticsViewModel { get; } = new SettingsUsageStatisticsViewModel();

        public SettingsThemeViewModel SettingsThemeViewModel { get; } = new SettingsThemeViewModel();

        public SettingsUpdateCheckViewModel SettingsUpdateCheckViewModel { get; } = new SettingsUpdateCheckViewModel();

        public SettingsMeasurementSystemViewModel SettingsMeasurementSystemViewModel { get; } = new SettingsMeasurementSystemViewModel();
    }
}
