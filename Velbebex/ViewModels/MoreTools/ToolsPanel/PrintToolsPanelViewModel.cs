namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Print tool as a tile of the tools panel.
    /// </summary>
    public class PrintToolsPanelViewModel : MoreToolsViewModelBase
    {
        public PrintToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
