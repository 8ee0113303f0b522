namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The CopyAsText tool as a tile of the tools panel.
    /// </summary>
    public class CopyAsTextToolsPanelViewModel : MoreToolsViewModelBase
    {
        public CopyAsTextToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
