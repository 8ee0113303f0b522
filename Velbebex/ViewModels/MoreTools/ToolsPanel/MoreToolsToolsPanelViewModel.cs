namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The tile of the tools panel that opens the More Tools options panel.
    /// </summary>
    public class MoreToolsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public MoreToolsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
