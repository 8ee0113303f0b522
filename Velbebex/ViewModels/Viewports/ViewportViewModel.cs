using System.Collections.ObjectModel;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// One cell of a viewport grid: where it stands and how many cells it spans, the members it
    /// shows as tabs, and the docking of members dropped on it.
    /// </summary>
    public class ViewportViewModel : ViewModelBase
    {
        private Point _location;
        private Size _span = new Size(1, 1);
        private GlyphShape _glyphShape;
        private bool _isDockingEnabled;

        public ViewportViewModel(ViewportGridViewModel grid)
        {
            DockCommand = new ActionCommand<DockingRequest>(request => grid.Dock(this, request), request => request != null);
            HoverCommand = new ActionCommand<ViewportMemberType>(_ =>
                GlyphShape = IsDockingEnabled ? GlyphShape.Horizontal | GlyphShape.Vertical | GlyphShape.Tabbed : GlyphShape.None);
            MemberHeaders.CollectionChanged += (s, e) =>
            {
                foreach (MemberHeaderViewModel header in e.NewItems ?? new MemberHeaderViewModel[0])
                    ShouldDispose(header.AttachMethodUp(() => header.IsByTypeSelected, _ => OnMemberSelected(header)));
            };
        }

        public ObservableCollection<MemberHeaderViewModel> MemberHeaders { get; } = new ObservableCollection<MemberHeaderViewModel>();

        public Point Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        public Size Span
        {
            get => _span;
            set => SetProperty(ref _span, value);
        }

        /// <summary>
        /// The docking targets shown while a member is dragged over the viewport.
        /// </summary>
        public GlyphShape GlyphShape
        {
            get => _glyphShape;
            set => SetProperty(ref _glyphShape, value);
        }

        public bool IsDockingEnabled
        {
            get => _isDockingEnabled;
            set => SetProperty(ref _isDockingEnabled, value);
        }

        public ActionCommand<DockingRequest> DockCommand { get; }

        public ActionCommand<ViewportMemberType> HoverCommand { get; }

        /// <summary>
        /// Shows the member as a tab of this viewport and selects it.
        /// </summary>
        public void AddMember(MemberHeaderViewModel header)
        {
            MemberHeaders.Add(header);
            header.SelectCommand.Execute(null);
            OnMemberSelected(header);
        }

        /// <summary>
        /// One tab is selected at a time: selecting a member hides the bodies of the others.
        /// </summary>
        private void OnMemberSelected(MemberHeaderViewModel selected)
        {
            if (!selected.IsByTypeSelected || !MemberHeaders.Contains(selected))
                return;
            foreach (var header in MemberHeaders)
            {
                if (header == selected)
                    continue;
                header.IsByTypeSelected = false;
                header.IsVisuallySelected = false;
                header.Body.IsVisible = false;
            }
        }
    }
}
