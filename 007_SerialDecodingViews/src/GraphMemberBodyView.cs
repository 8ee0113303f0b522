/*
 * Hands the graph body view model to the base body view, with nothing added.
 */
using Velbebex.ViewModels.Viewports.GraphMember;

namespace SerialDecodingViews
{
  public class GraphMemberBodyView : MemberBodyView
  {
    public GraphMemberBodyView(GraphMemberBodyViewModel viewModel) : base(viewModel)
    {
    }
  }
}
