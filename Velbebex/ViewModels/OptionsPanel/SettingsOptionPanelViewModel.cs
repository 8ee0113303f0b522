using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The settings options panel: its languages and preferences tabs, and which one is selected.
    /// </summary>
    public class SettingsOptionPanelViewModel : ViewModelBase
    {
        private string selectedTab;

        public SettingsOptionPanelViewModel()
        {
            TabSelected = new ActionCommand<string>(name => SelectedTab = name);
        }

        public SettingsLanguageViewModel SettingsLanguageViewModel { get; } = new SettingsLanguageViewModel();

        public SettingsPreferencesViewModel SettingsPreferencesViewModel { get; } = new SettingsPreferencesViewModel();

        /// <summary>
        /// The section name of the selected tab: SettingsLanguage or SettingsPreferences.
        /// </summary>
        public string SelectedTab
        {
            get => selectedTab;
            private set => SetProperty(ref selectedTab, value);
        }

        public ICommand TabSelected { get; }
    }
}
