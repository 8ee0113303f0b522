namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The FullscreenMode tool as a tile of the tools panel.
    /// </summary>
    public class FullscreenModeToolsPanelViewModel : MoreToolsViewModelBase
    {
        public FullscreenModeToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
