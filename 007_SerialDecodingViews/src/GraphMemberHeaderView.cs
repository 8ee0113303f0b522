/*
 * Builds the graph header from its view model, passing null text and false to the base.
 */
using Velbebex.ViewModels.Viewports.GraphMember;

namespace SerialDecodingViews
{
  public class GraphMemberHeaderView : MemberHeaderView
  {
    public GraphMemberHeaderView(GraphMemberHeaderViewModel viewModel) : base(viewModel, null, false)
    {
    }
  }
}
