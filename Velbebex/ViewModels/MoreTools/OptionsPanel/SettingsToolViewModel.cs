namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The Settings tool as an item of the More Tools options panel.
    /// </summary>
    public class SettingsToolViewModel : MoreToolsViewModelBase
    {
        public SettingsToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
