/*
 * Turns mouse input on the graph canvas into a time tooltip, zoom steps and ruler placements, and
 * maps pixel positions to values through the rulers' ranges and the owned zoom overview's X zoom
 * and centre. The constructor wires each command to a handler. Between a press and its release,
 * OnMouse keeps its state in IsToolInProgress and marqueeStart, and OnMove reads
 * ClickInfoVisibility so the tooltip follows the pointer. Until Size is set, TimeAt and SignalAt
 * give an edge of the shown range and ZoomToSpan does nothing.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The graph canvas: its size, its rulers and zoom, and what the mouse does on it. With the
    /// pointer a press shows the time under the mouse until released, and a double click places
    /// the next ruler there, the time rulers first and then the signal rulers; with the zoom
    /// marquee a drag across the graph zooms in on the dragged span. The wheel zooms the time axis in or out.
    /// </summary>
    public class GraphViewModel : ViewModelBase
    {
        /// <summary>
        /// The subscription to the zoom overview's property changes, kept only so Dispose can end
        /// it.
        /// </summary>
        private readonly IDisposable cursorChanges;
        private Size size;
        private IImage image;
        private bool clickInfoVisibility;
        private Point tooltipLocation;
        private string tooltipMsg = string.Empty;
        private bool isToolInProgress;
        /// <summary>
        /// The X of the press that began a marquee drag; it is read again on release.
        /// </summary>
        private int marqueeStart;

        public GraphViewModel(RulersMeasurementViewModel rulersMeasurementViewModel)
        {
            RulersMeasurementViewModel = rulersMeasurementViewModel;
            // Only the zoom overview's Cursor change is raised again, because Cursor here just
            // passes that value through.
            cursorChanges = ZoomOverviewViewModel.WhenPropertyChanged.Subscribe(p =>
            {
                if (p == nameof(ZoomOverviewViewModel.Cursor))
                    RaisePropertyChanged(nameof(Cursor));
            });
            // Entering the canvas raises Cursor again so the view picks up the current cursor.
            EnterEvent = new ActionCommand(() => RaisePropertyChanged(nameof(Cursor)));
            MouseEvent = new ActionCommand<MouseInput>(OnMouse);
            MoveEvent = new ActionCommand<MouseInput>(OnMove);
            WheelScrollEvent = new ActionCommand<MouseInput>(input =>
            {
                // Only the sign of the wheel delta counts: each event is one zoom step, and a zero
                // delta does nothing.
                if (input.Delta > 0)
                    ZoomOverviewViewModel.ZoomInX.Execute(null);
                else if (input.Delta < 0)
                    ZoomOverviewViewModel.ZoomOutX.Execute(null);
            });
            MouseDoubleClick = new ActionCommand<MouseInput>(PlaceRuler);
        }

        public RulersMeasurementViewModel RulersMeasurementViewModel { get; }

        public ZoomOverviewViewModel ZoomOverviewViewModel { get; } = new ZoomOverviewViewModel();

        public double ScaleFactorX => 1;

        public double ScaleFactorY => 1;

        public Size Size
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        /// <summary>
        /// The drawn waveforms; none until the engine draws them.
        /// </summary>
        public IImage Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

        public Cursors Cursor => ZoomOverviewViewModel.Cursor;

        public bool IsToolInProgress
        {
            get => isToolInProgress;
            private set => SetProperty(ref isToolInProgress, value);
        }

        public bool ClickInfoVisibility
        {
            get => clickInfoVisibility;
            private set => SetProperty(ref clickInfoVisibility, value);
        }

        public Point TooltipLocation
        {
            get => tooltipLocation;
            private set => SetProperty(ref tooltipLocation, value);
        }

        public string TooltipMsg
        {
            get => tooltipMsg;
            private set => SetProperty(ref tooltipMsg, value);
        }

        public ICommand EnterEvent { get; }

        public ICommand MouseEvent { get; }

        public ICommand MoveEvent { get; }

        public ICommand WheelScrollEvent { get; }

        public ICommand MouseDoubleClick { get; }

        /// <summary>
        /// The time at a point across the graph, within the shown part of the time ruler's range.
        /// </summary>
        public EngineeringNumber TimeAt(int x)
        {
            var range = RulersMeasurementViewModel.TimeRuler.Range;
            // The shown span is the full range divided by the X zoom, and CentreX slides its start
            // across the part left hidden. With range 0 to 10, zoom 2 and centre 0.5: span 5,
            // start 2.5, and x 500 of a 1000 width gives 2.5 + 5 * 0.5 = 5.
            var span = (range.Max.Value - range.Min.Value) / ZoomOverviewViewModel.ZoomX.Value;
            var start = range.Min.Value + (range.Max.Value - range.Min.Value - span) * ZoomOverviewViewModel.CentreX;
            // The share is clamped to 0..1, so a point off the canvas gives the nearest shown
            // edge; a zero width gives the start.
            var share = size.Width > 0 ? Math.Max(0, Math.Min(1, x / (double)size.Width)) : 0;
            return new EngineeringNumber(start + span * share, range.Min.Unit);
        }

        /// <summary>
        /// The signal at a point down the graph (the view counts Y down from the top), within the
        /// signal ruler's range.
        /// </summary>
        public EngineeringNumber SignalAt(int y)
        {
            var range = RulersMeasurementViewModel.SignalRuler.Range;
            // Y counts down, so the share is taken from Max: with range -1 to 1 and height 500, y
            // 125 gives share 0.25 and 1 - 2 * 0.25 = 0.5.
            var share = size.Height > 0 ? Math.Max(0, Math.Min(1, y / (double)size.Height)) : 0;
            return new EngineeringNumber(range.Max.Value - (range.Max.Value - range.Min.Value) * share, range.Min.Unit);
        }

        private void OnMouse(MouseInput input)
        {
            // Leave hides the tooltip whatever buttons it carries, so this check comes before the
            // left-button filter.
            if (input.Is(MouseButtons.Leave))
            {
                ClickInfoVisibility = false;
                return;
            }
            if (!input.Is(MouseButtons.Left))
                return;
            if (input.Is(MouseButtons.Down))
            {
                // In marquee mode a press starts a drag instead of showing the time.
                if (ZoomOverviewViewModel.IsZoomMarquee)
                {
                    marqueeStart = input.Location.X;
                    IsToolInProgress = true;
                }
                else
                {
                    ShowClickInfo(input.Location);
                }
            }
            else if (input.Is(MouseButtons.Up))
            {
                // Release always hides the tooltip, and a drag in progress ends in a zoom on the
                // span between the press X and the release X.
                ClickInfoVisibility = false;
                if (IsToolInProgress)
                {
                    IsToolInProgress = false;
                    ZoomToSpan(marqueeStart, input.Location.X);
                }
            }
        }

        private void OnMove(MouseInput input)
        {
            if (ClickInfoVisibility)
                ShowClickInfo(input.Location);
        }

        private void ShowClickInfo(Point location)
        {
            TooltipLocation = location;
            TooltipMsg = TimeAt(location.X).ToString();
            ClickInfoVisibility = true;
        }

        private void ZoomToSpan(int from, int to)
        {
            var width = Math.Abs(to - from);
            if (width == 0 || size.Width <= 0)
                return;
            // Zoom grows by the ratio of canvas width to dragged width, up to MaxZoomX, and the Y
            // zoom is kept. At zoom 1, a 100 to 350 drag on a 1000 width gives 1 * 1000 / 250 = 4.
            var zoom = ZoomOverviewViewModel.ZoomX.Value * size.Width / width;
            ZoomOverviewViewModel.Zoom(new EngineeringNumber(Math.Min(ZoomOverviewViewModel.MaxZoomX, zoom), EngineeringUnit.Empty), ZoomOverviewViewModel.ZoomY);
        }

        private void PlaceRuler(MouseInput input)
        {
            var ruler = RulersMeasurementViewModel.TimeRuler;
            var signal = RulersMeasurementViewModel.SignalRuler;
            // Each double click fills the first empty slot in this order; once all four are set,
            // every further click moves signal.Second.
            if (ruler.First == null)
                ruler.First = TimeAt(input.Location.X);
            else if (ruler.Second == null)
                ruler.Second = TimeAt(input.Location.X);
            else if (signal.First == null)
                signal.First = SignalAt(input.Location.Y);
            else
                signal.Second = SignalAt(input.Location.Y);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cursorChanges.Dispose();
                ZoomOverviewViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
