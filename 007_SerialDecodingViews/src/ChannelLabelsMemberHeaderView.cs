/*
 * Builds the channel labels header from its view model, a fixed text key and a true flag, all
 * passed to the base.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;

namespace SerialDecodingViews
{
  internal sealed class ChannelLabelsMemberHeaderView : MemberHeaderView
  {
    public ChannelLabelsMemberHeaderView(ChannelLabelsMemberHeaderViewModel viewModel) : base(viewModel, "Viewports.ChannelLabels", true)
    {
    }
  }
}
