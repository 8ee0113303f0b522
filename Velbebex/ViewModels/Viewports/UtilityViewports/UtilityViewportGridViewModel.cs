using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// The grid of utility viewports of the main window: the main viewport grid on top, and below
    /// it a viewport of the utility members shown (notes, connect detect, channel labels...), one
    /// tab each. A member closed leaves the grid; the utility viewport goes with its last member.
    /// </summary>
    public class UtilityViewportGridViewModel : ViewModelBase
    {
        private readonly HashSet<MemberHeaderViewModel> _members = new HashSet<MemberHeaderViewModel>();

        public UtilityViewportGridViewModel(MainViewportGridViewModel mainViewportGrid)
        {
            MainViewportGrid = mainViewportGrid;
            ViewportGrid = new ViewportGridViewModel(true);
            ViewportGrid.AddViewport(new MainViewportGridHeaderViewModel(string.Empty, new MainViewportGridMemberBodyViewModel(mainViewportGrid)));
        }

        public MainViewportGridViewModel MainViewportGrid { get; }

        public ViewportGridViewModel ViewportGrid { get; }

        /// <summary>
        /// Shows the member as a tab of the utility viewport, making that viewport if there is
        /// none, and selects it.
        /// </summary>
        public void Show(MemberHeaderViewModel member)
        {
            member.IsVisible = true;
            member.CloseCommand.RaiseCanExecuteChanged();
            var viewport = ViewportGrid.ViewportOf(member.MemberId);
            if (viewport != null)
            {
                member.SelectCommand.Execute(null);
                return;
            }
            if (_members.Add(member))
            {
                ShouldDispose(member.AttachMethodUp(() => member.IsVisible, visible => { if (!visible) Remove(member); }));
                if (member.Body.MemberContent is UtilityViewportViewModelBase content)
                    ShouldDispose(content.AttachMethodUp(() => content.RequestedRatio, Resize));
            }
            if (ViewportGrid.Viewports.Count > 1)
                ViewportGrid.Viewports[ViewportGrid.Viewports.Count - 1].AddMember(member);
            else
                ViewportGrid.AddViewport(member);
        }

        /// <summary>
        /// A utility member asks for its viewport's height to change by a ratio: the splitter
        /// above the utility viewport moves to give it that height, within its limits, unless the
        /// user has placed it.
        /// </summary>
        private void Resize(double ratio)
        {
            if (ViewportGrid.VerticalSplitters.Count == 0)
                return;
            var splitter = ViewportGrid.VerticalSplitters[ViewportGrid.VerticalSplitters.Count - 1];
            if (splitter.IsSetManually)
                return;
            var height = (splitter.UpperValue - splitter.AxisRatioValue) * ratio;
            splitter.AxisRatioValue = System.Math.Max(splitter.LowerValue, System.Math.Min(splitter.UpperValue, splitter.UpperValue - height));
        }

        private void Remove(MemberHeaderViewModel member)
        {
            if (ViewportGrid.ViewportOf(member.MemberId) != ViewportGrid.Viewports[0])
                ViewportGrid.RemoveMember(member);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ViewportGrid.Dispose();
                MainViewportGrid.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
