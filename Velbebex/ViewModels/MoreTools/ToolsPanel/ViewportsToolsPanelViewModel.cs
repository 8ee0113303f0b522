namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Viewports tool as a tile of the tools panel.
    /// </summary>
    public class ViewportsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ViewportsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
