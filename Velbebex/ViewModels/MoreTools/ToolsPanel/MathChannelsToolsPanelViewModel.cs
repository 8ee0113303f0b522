namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The MathChannels tool as a tile of the tools panel.
    /// </summary>
    public class MathChannelsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public MathChannelsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
