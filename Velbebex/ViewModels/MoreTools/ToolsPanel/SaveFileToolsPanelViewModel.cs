namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The SaveFile tool as a tile of the tools panel.
    /// </summary>
    public class SaveFileToolsPanelViewModel : MoreToolsViewModelBase
    {
        public SaveFileToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
