namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The ReferenceWaveforms tool as a tile of the tools panel.
    /// </summary>
    public class ReferenceWaveformsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ReferenceWaveformsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
