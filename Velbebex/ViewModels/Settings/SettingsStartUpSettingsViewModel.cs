using System;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The start-up choice: one of the StartUpSetting names. A name that is not one of them is
    /// not taken.
    /// </summary>
    public class SettingsStartUpSettingsViewModel : ViewModelBase
    {
        private string currentSetting = StartUpSetting.Default.ToString();

        public ObservableCollection<string> SettingChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(StartUpSetting)));

        public string CurrentSetting
        {
            get => currentSetting;
            set
            {
                if (Enum.TryParse(value, out StartUpSetting _))
                    SetProperty(ref currentSetting, value);
            }
        }
    }
}
