using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The preferences tab of the settings options panel.
    /// </summary>
    public class SettingsPreferencesViewModel : ViewModelBase
    {
    }
}
