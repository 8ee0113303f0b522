namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The ChannelLabels tool as a tile of the tools panel.
    /// </summary>
    public class ChannelLabelsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ChannelLabelsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
