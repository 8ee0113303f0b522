namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Rulers tool as a tile of the tools panel.
    /// </summary>
    public class RulersToolsPanelViewModel : MoreToolsViewModelBase
    {
        public RulersToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
