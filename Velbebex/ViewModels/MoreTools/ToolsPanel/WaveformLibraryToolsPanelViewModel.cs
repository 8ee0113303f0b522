namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The WaveformLibrary tool as a tile of the tools panel.
    /// </summary>
    public class WaveformLibraryToolsPanelViewModel : MoreToolsViewModelBase
    {
        public WaveformLibraryToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
