using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// Body of the utility viewport member that shows ChannelLabelsViewportMemberViewModel.
    /// </summary>
    public class ChannelLabelsMemberBodyViewModel : MemberBodyViewModel
    {
        public ChannelLabelsMemberBodyViewModel(ChannelLabelsViewportMemberViewModel content) : base(content)
        {
        }
    }
}
