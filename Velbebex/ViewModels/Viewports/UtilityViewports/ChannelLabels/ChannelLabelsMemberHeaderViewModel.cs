namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// Tab of the utility viewport member that shows ChannelLabelsViewportMemberViewModel.
    /// </summary>
    public class ChannelLabelsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ChannelLabelsMemberHeaderViewModel(string name, ChannelLabelsMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
