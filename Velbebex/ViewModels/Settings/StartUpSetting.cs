namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// What the program starts with: its default settings, or those it last ran with.
    /// </summary>
    public enum StartUpSetting
    {
        Default,
        LastSettings
    }
}
