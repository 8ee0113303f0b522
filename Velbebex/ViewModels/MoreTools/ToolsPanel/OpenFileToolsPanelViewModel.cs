namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The OpenFile tool as a tile of the tools panel.
    /// </summary>
    public class OpenFileToolsPanelViewModel : MoreToolsViewModelBase
    {
        public OpenFileToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
