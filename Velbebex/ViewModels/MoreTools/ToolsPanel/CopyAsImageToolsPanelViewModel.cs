namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The CopyAsImage tool as a tile of the tools panel.
    /// </summary>
    public class CopyAsImageToolsPanelViewModel : MoreToolsViewModelBase
    {
        public CopyAsImageToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
