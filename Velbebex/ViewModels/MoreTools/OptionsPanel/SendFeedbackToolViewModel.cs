namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The SendFeedback tool as an item of the More Tools options panel.
    /// </summary>
    public class SendFeedbackToolViewModel : MoreToolsViewModelBase
    {
        public SendFeedbackToolViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
