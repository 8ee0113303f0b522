using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The theme setting: its button changes to the next of the program's themes.
    /// </summary>
    public class SettingsThemeViewModel : ViewModelBase
    {
        public SettingsThemeViewModel()
        {
            PressButton = new ActionCommand(() =>
            {
                var themes = Enum.GetValues(typeof(ThemeSetting)).Cast<ThemeSetting>().ToArray();
                Theme.CurrentTheme = themes[(Array.IndexOf(themes, Theme.CurrentTheme) + 1) % themes.Length];
            });
        }

        public ICommand PressButton { get; }
    }
}
