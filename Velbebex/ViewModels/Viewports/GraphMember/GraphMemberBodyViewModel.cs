using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.GraphMember
{
    /// <summary>
    /// Body of a viewport member that shows a graph.
    /// </summary>
    public class GraphMemberBodyViewModel : MemberBodyViewModel
    {
        public GraphMemberBodyViewModel(GraphViewModel graph) : base(graph)
        {
        }

        /// <summary>
        /// Whether the graph is shown as a spectrum, not as a scope view.
        /// </summary>
        public bool IsSpectrum { get; set; }
    }
}
