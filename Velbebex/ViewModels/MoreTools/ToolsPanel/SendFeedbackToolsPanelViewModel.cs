namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The SendFeedback tool as a tile of the tools panel.
    /// </summary>
    public class SendFeedbackToolsPanelViewModel : MoreToolsViewModelBase
    {
        public SendFeedbackToolsPanelViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
