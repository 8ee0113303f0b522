namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Help tool as a tile of the tools panel.
    /// </summary>
    public class HelpToolsPanelViewModel : MoreToolsViewModelBase
    {
        public HelpToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
