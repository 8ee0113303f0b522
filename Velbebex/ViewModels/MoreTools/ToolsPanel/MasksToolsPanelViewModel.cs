namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Masks tool as a tile of the tools panel.
    /// </summary>
    public class MasksToolsPanelViewModel : MoreToolsViewModelBase
    {
        public MasksToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
