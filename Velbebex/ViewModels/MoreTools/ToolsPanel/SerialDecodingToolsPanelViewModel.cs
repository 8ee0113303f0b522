namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The SerialDecoding tool as a tile of the tools panel.
    /// </summary>
    public class SerialDecodingToolsPanelViewModel : MoreToolsViewModelBase
    {
        public SerialDecodingToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
