using System;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.GraphMember;

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// The grid of scope views in the main window: it starts with one scope view of the main
    /// graph; more are added, laid out one per channel, or rearranged from the Viewports options.
    /// A view closed leaves the grid, and its viewport goes with its last view.
    /// </summary>
    public class MainViewportGridViewModel : ViewportGridViewModel
    {
        private readonly Func<GraphViewModel> _newGraph;
        private readonly Func<GraphViewModel> _newSpectrum;
        private int _added;
        private MemberHeaderViewModel _selected;

        public MainViewportGridViewModel(GraphViewModel graph, Func<GraphViewModel> newGraph, Func<GraphViewModel> newSpectrum) : base(false)
        {
            _newGraph = newGraph;
            _newSpectrum = newSpectrum;
            AddViewport(GraphMember(graph));
        }

        /// <summary>
        /// The member whose tab was selected last.
        /// </summary>
        public MemberHeaderViewModel SelectedMember => _selected
            ?? Viewports.SelectMany(v => v.MemberHeaders).FirstOrDefault(h => h.IsVisuallySelected)
            ?? Viewports.SelectMany(v => v.MemberHeaders).FirstOrDefault();

        /// <summary>
        /// Adds a scope view of a graph of its own, in a viewport of its own.
        /// </summary>
        public void AddGraph()
        {
            AddViewport(GraphMember(_newGraph()));
        }

        /// <summary>
        /// Adds a spectrum view of a graph of its own, in a viewport of its own.
        /// </summary>
        public void AddSpectrum()
        {
            AddViewport(GraphMember(_newSpectrum(), true));
        }

        /// <summary>
        /// Whether the selected member is a scope view, not a spectrum view.
        /// </summary>
        public bool ScopeIsSelected => !((SelectedMember?.Body as GraphMemberBodyViewModel)?.IsSpectrum ?? false);

        /// <summary>
        /// One viewport each: every member shown as a tab of another viewport gets its own.
        /// </summary>
        public void OnePerViewport(int count)
        {
            while (Viewports.Sum(v => v.MemberHeaders.Count) < count)
                Viewports.Last().AddMember(GraphMember(_newGraph()));
            foreach (var viewport in Viewports.ToList())
            {
                foreach (var header in viewport.MemberHeaders.Skip(1).ToList())
                {
                    viewport.MemberHeaders.Remove(header);
                    var own = new ViewportViewModel(this);
                    own.AddMember(header);
                    Viewports.Add(own);
                }
                // Adding the members hid the first one's body; it is the viewport's only member now.
                viewport.MemberHeaders.First().SelectCommand.Execute(null);
            }
            Arrange();
        }

        private GraphMemberHeaderViewModel GraphMember(GraphViewModel graph, bool isSpectrum = false)
        {
            _added++;
            var header = new GraphMemberHeaderViewModel(_added.ToString(), new GraphMemberBodyViewModel(graph) { IsSpectrum = isSpectrum });
            ShouldDispose(header.AttachMethodUp(() => header.IsVisuallySelected, selected =>
            {
                _selected = selected ? header : _selected == header ? null : _selected;
                RaisePropertyChanged(nameof(SelectedMember));
                RaisePropertyChanged(nameof(ScopeIsSelected));
            }));
            // A view closed leaves the grid.
            ShouldDispose(header.AttachMethodUp(() => header.IsVisible, visible => { if (!visible) RemoveMember(header); }));
            return header;
        }
    }
}
