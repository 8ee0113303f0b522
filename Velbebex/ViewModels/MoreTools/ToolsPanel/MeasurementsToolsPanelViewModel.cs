namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Measurements tool as a tile of the tools panel.
    /// </summary>
    public class MeasurementsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public MeasurementsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
