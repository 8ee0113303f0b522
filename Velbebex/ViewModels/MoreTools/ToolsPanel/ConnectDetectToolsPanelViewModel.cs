namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The ConnectDetect tool as a tile of the tools panel.
    /// </summary>
    public class ConnectDetectToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ConnectDetectToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
