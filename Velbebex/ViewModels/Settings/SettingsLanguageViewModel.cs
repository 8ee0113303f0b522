using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The languages tab of the settings options panel.
    /// </summary>
    public class SettingsLanguageViewModel : ViewModelBase
    {
    }
}
