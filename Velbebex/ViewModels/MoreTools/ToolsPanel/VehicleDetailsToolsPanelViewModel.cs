namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The VehicleDetails tool as a tile of the tools panel.
    /// </summary>
    public class VehicleDetailsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public VehicleDetailsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
