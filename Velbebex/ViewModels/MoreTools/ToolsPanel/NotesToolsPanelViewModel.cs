namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Notes tool as a tile of the tools panel.
    /// </summary>
    public class NotesToolsPanelViewModel : MoreToolsViewModelBase
    {
        public NotesToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
