namespace Velbebex.ViewModels.Viewports.GraphMember
{
    /// <summary>
    /// Tab of a viewport member that shows a graph.
    /// </summary>
    public class GraphMemberHeaderViewModel : MemberHeaderViewModel
    {
        public GraphMemberHeaderViewModel(string name, GraphMemberBodyViewModel body) : base(name, body)
        {
        }
    }
}
