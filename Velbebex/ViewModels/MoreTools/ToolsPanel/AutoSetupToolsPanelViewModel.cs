namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The AutoSetup tool as a tile of the tools panel.
    /// </summary>
    public class AutoSetupToolsPanelViewModel : MoreToolsViewModelBase
    {
        public AutoSetupToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
