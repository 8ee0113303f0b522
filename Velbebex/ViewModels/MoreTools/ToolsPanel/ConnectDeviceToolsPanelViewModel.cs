namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The ConnectDevice tool as a tile of the tools panel.
    /// </summary>
    public class ConnectDeviceToolsPanelViewModel : MoreToolsViewModelBase
    {
        public ConnectDeviceToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
