/*
 * Gives the channel labels body view model to the shared body view base, and adds no behaviour of
 * its own.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;

namespace SerialDecodingViews
{
  public class ChannelLabelsMemberBodyView : MemberBodyView
  {
    public ChannelLabelsMemberBodyView(ChannelLabelsMemberBodyViewModel viewModel) : base(viewModel)
    {
    }
  }
}
