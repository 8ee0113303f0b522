namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The SendFeedback tool as a button of the favourites toolbar.
    /// </summary>
    public class SendFeedbackToolbarViewModel : MoreToolsViewModelBase
    {
        public SendFeedbackToolbarViewModel(MoreTool tool) : base(tool)
        {
        }
    }
}
