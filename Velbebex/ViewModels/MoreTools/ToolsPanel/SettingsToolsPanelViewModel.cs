namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Settings tool as a tile of the tools panel.
    /// </summary>
    public class SettingsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public SettingsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
