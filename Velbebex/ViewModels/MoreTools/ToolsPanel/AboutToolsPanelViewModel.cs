namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The About tool as a tile of the tools panel.
    /// </summary>
    public class AboutToolsPanelViewModel : MoreToolsViewModelBase
    {
        public AboutToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
