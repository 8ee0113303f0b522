namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The Instruments tool as a tile of the tools panel.
    /// </summary>
    public class InstrumentsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public InstrumentsToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
