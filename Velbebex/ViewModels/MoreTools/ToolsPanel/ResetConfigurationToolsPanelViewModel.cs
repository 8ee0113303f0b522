namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The ResetConfiguration tool as a tile of the tools panel.
    /// </summary>
    public class ResetConfigurationToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ResetConfigurationToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
