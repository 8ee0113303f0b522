using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A grid of viewports in columns and rows, with a draggable splitter between each two
    /// columns (horizontal splitters) and each two rows (vertical splitters). Members move between
    /// viewports by docking.
    /// </summary>
    public class ViewportGridViewModel : ViewModelBase
    {
        private Size _size;
        private ScaleFactor _scaleFactor = new ScaleFactor(1, 1);

        public ViewportGridViewModel(bool isUtilityViewportGrid)
        {
            IsUtilityViewportGrid = isUtilityViewportGrid;
        }

        public bool IsUtilityViewportGrid { get; }

        public ObservableCollection<ViewportViewModel> Viewports { get; } = new ObservableCollection<ViewportViewModel>();

        public ObservableCollection<ViewportGridSplitterViewModel> HorizontalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        public ObservableCollection<ViewportGridSplitterViewModel> VerticalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        /// <summary>
        /// The grid's columns (Width) and rows (Height).
        /// </summary>
        public Size Size
        {
            get => _size;
            private set => SetProperty(ref _size, value);
        }

        /// <summary>
        /// The backing scale of the screen the grid is shown on.
        /// </summary>
        public ScaleFactor ScaleFactor
        {
            get => _scaleFactor;
            private set => SetProperty(ref _scaleFactor, value);
        }

        public void SetScaleFactor(double x, double y)
        {
            ScaleFactor = new ScaleFactor((float)x, (float)y);
        }

        /// <summary>
        /// Adds a viewport showing the member and lays the grid out again.
        /// </summary>
        public ViewportViewModel AddViewport(MemberHeaderViewModel member)
        {
            var viewport = new ViewportViewModel(this);
            viewport.AddMember(member);
            Viewports.Add(viewport);
            Arrange();
            return viewport;
        }

        public void RemoveViewport(ViewportViewModel viewport)
        {
            if (!Viewports.Remove(viewport))
                return;
            Arrange();
            viewport.Dispose();
        }

        /// <summary>
        /// Takes the member out of its viewport; the viewport goes with its last member, else its
        /// first member is selected.
        /// </summary>
        public void RemoveMember(MemberHeaderViewModel member)
        {
            var viewport = ViewportOf(member.MemberId);
            if (viewport == null)
                return;
            viewport.MemberHeaders.Remove(member);
            if (viewport.MemberHeaders.Count == 0)
                RemoveViewport(viewport);
            else
                viewport.MemberHeaders[0].SelectCommand.Execute(null);
        }

        /// <summary>
        /// The viewport showing the member, or null.
        /// </summary>
        public ViewportViewModel ViewportOf(Guid memberId)
        {
            return Viewports.FirstOrDefault(v => v.MemberHeaders.Any(h => h.MemberId == memberId));
        }

        /// <summary>
        /// Lays the viewports out row by row in the grid's columns (one column for a utility grid,
        /// else as near a square as they fit); the last viewport spans the columns left in its row.
        /// Splitters the user has dragged keep their place.
        /// </summary>
        public void Arrange()
        {
            var count = Viewports.Count;
            var columns = IsUtilityViewportGrid ? 1 : Math.Max(1, (int)Math.Ceiling(Math.Sqrt(count)));
            var rows = Math.Max(1, (int)Math.Ceiling(count / (double)columns));
            for (var i = 0; i < count; i++)
            {
                var viewport = Viewports[i];
                viewport.Location = new Point(i % columns, i / columns);
                viewport.Span = new Size(i == count - 1 ? columns - i % columns : 1, 1);
                viewport.IsDockingEnabled = count > 1;
            }
            SetSplitters(HorizontalSplitters, columns, true);
            SetSplitters(VerticalSplitters, rows, false);
            Size = new Size(columns, rows);
        }

        /// <summary>
        /// Evenly spaced dividers between cells, each kept between its neighbours.
        /// </summary>
        public void ResetSplitters()
        {
            foreach (var splitter in HorizontalSplitters)
                splitter.AxisRatioValue = splitter.Index / (double)(HorizontalSplitters.Count + 1);
            foreach (var splitter in VerticalSplitters)
                splitter.AxisRatioValue = splitter.Index / (double)(VerticalSplitters.Count + 1);
        }

        private void SetSplitters(ObservableCollection<ViewportGridSplitterViewModel> splitters, int cells, bool horizontal)
        {
            while (splitters.Count > cells - 1)
            {
                var last = splitters[splitters.Count - 1];
                splitters.RemoveAt(splitters.Count - 1);
                last.Dispose();
            }
            for (var index = 1; index < cells; index++)
            {
                var ratio = index / (double)cells;
                if (index > splitters.Count)
                {
                    var splitter = new ViewportGridSplitterViewModel(index, horizontal, ratio);
                    ShouldDispose(splitter.AttachMethodUp(() => splitter.AxisRatioValue, _ => SetLimits(splitters)));
                    splitters.Add(splitter);
                }
                else if (!splitters[index - 1].IsSetManually)
                    splitters[index - 1].AxisRatioValue = ratio;
            }
            SetLimits(splitters);
        }

        private static void SetLimits(ObservableCollection<ViewportGridSplitterViewModel> splitters)
        {
            for (var i = 0; i < splitters.Count; i++)
            {
                splitters[i].LowerValue = i == 0 ? 0.0 : splitters[i - 1].AxisRatioValue;
                splitters[i].UpperValue = i == splitters.Count - 1 ? 1.0 : splitters[i + 1].AxisRatioValue;
            }
        }

        /// <summary>
        /// Docks the member onto the viewport: as a tab of it, or in a new viewport beside it.
        /// The viewport the member leaves is removed when it has no members left.
        /// </summary>
        internal void Dock(ViewportViewModel target, DockingRequest request)
        {
            var source = ViewportOf(request.MemberId);
            if (source == null)
                return;
            var header = source.MemberHeaders.First(h => h.MemberId == request.MemberId);
            var tabbed = request.Position == DockPosition.Tabbed || request.Position == DockPosition.None;
            if (tabbed && source == target)
                return;
            source.MemberHeaders.Remove(header);
            if (tabbed)
                target.AddMember(header);
            else
            {
                var viewport = new ViewportViewModel(this);
                viewport.AddMember(header);
                var at = Viewports.IndexOf(target);
                Viewports.Insert(request.Position == DockPosition.Left || request.Position == DockPosition.Top ? at : at + 1, viewport);
            }
            if (source.MemberHeaders.Count == 0)
            {
                Viewports.Remove(source);
                source.Dispose();
            }
            else if (!source.MemberHeaders.Any(h => h.IsByTypeSelected))
                source.MemberHeaders[0].SelectCommand.Execute(null);
            Arrange();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var viewport in Viewports)
                    viewport.Dispose();
                foreach (var splitter in HorizontalSplitters.Concat(VerticalSplitters))
                    splitter.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
