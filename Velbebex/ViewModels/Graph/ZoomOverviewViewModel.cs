/*
 * Tracks a graph's horizontal and vertical zoom factors, each kept between 1 and its maximum. It
 * also tracks the clicked centre of the shown part, the overview's visibility, and whether the
 * mouse is in marquee or pointer mode. Button commands go through Zoom, which pushes the previous
 * pair on an undo stack. Slider bindings go through the ZoomX and ZoomY setters, which note the
 * starting pair and leave the push to ZoomSliderButtonRelease. SetZoom is where both factors are
 * written, and it refreshes UndoZoom's enabled state each time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.Services.Engineering;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The zoom of a graph: a factor on each axis in 1, 2, 5 steps from 1 to its maximum, the
    /// shown part's centre (clicked in the overview), and the tool the graph's mouse uses. Every
    /// change of zoom can be undone; a slider drag counts as one change when it is let go.
    /// </summary>
    public class ZoomOverviewViewModel : ViewModelBase
    {
        /// <summary>
        /// Earlier zoom pairs, newest on top. UndoZoom pops them without pushing, so undoing adds
        /// no entries.
        /// </summary>
        private readonly Stack<(EngineeringNumber X, EngineeringNumber Y)> undo = new Stack<(EngineeringNumber, EngineeringNumber)>();
        /// <summary>
        /// The pair from before the current slider drag; null between drags.
        /// </summary>
        private (EngineeringNumber X, EngineeringNumber Y)? dragStart;
        private EngineeringNumber zoomX = Factor(1);
        private EngineeringNumber zoomY = Factor(1);
        private bool isZoomMarquee;
        private Size size;
        private IImage image;
        /// <summary>
        /// A centre of 0.5, 0.5 is the middle of the whole waveform until the overview is clicked.
        /// </summary>
        private double centreX = 0.5;
        private double centreY = 0.5;
        private bool isEnabled = true;

        public ZoomOverviewViewModel()
        {
            ZoomInX = new ActionCommand(() => Zoom(Step(zoomX, 1, MaxZoomX), zoomY));
            ZoomOutX = new ActionCommand(() => Zoom(Step(zoomX, -1, MaxZoomX), zoomY));
            ZoomInY = new ActionCommand(() => Zoom(zoomX, Step(zoomY, 1, MaxZoomY)));
            ZoomOutY = new ActionCommand(() => Zoom(zoomX, Step(zoomY, -1, MaxZoomY)));
            // Going back to 1, 1 when already there adds no undo entry, because Zoom skips
            // unchanged pairs.
            ZoomOutFull = new ActionCommand(() => Zoom(Factor(1), Factor(1)));
            // Its can-execute test keeps it disabled while the stack is empty.
            UndoZoom = new ActionCommand(() =>
            {
                var previous = undo.Pop();
                SetZoom(previous.X, previous.Y);
            }, () => undo.Count > 0);
            ZoomSliderButtonRelease = new ActionCommand(() =>
            {
                // Factors are compared by value because each slider set creates a new
                // EngineeringNumber through Limit. A drag that ends where it began adds nothing.
                if (dragStart.HasValue && (dragStart.Value.X.Value != zoomX.Value || dragStart.Value.Y.Value != zoomY.Value))
                    undo.Push(dragStart.Value);
                // Clearing the start lets the next slider move begin a new drag.
                dragStart = null;
                ((ActionCommand)UndoZoom).RaiseCanExecuteChanged();
            });
            ZoomMarquee = new ActionCommand(() => IsZoomMarquee = true);
            Pointer = new ActionCommand(() => IsZoomMarquee = false);
            MouseEvent = new ActionCommand<MouseInput>(OnMouse);
            CloseOverview = new ActionCommand(() => IsEnabled = false);
        }

        public double MaxZoomX => 1e6;

        public double MaxZoomY => 100;

        /// <summary>
        /// Whether the overview shows; closing it hides it.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            private set => SetProperty(ref isEnabled, value);
        }

        public EngineeringNumber ZoomX
        {
            get => zoomX;
            set
            {
                // Only the first set in a drag records the start; later sets keep it.
                dragStart = dragStart ?? (zoomX, zoomY);
                SetZoom(Limit(value, MaxZoomX), zoomY);
            }
        }

        public EngineeringNumber ZoomY
        {
            get => zoomY;
            set
            {
                dragStart = dragStart ?? (zoomX, zoomY);
                SetZoom(zoomX, Limit(value, MaxZoomY));
            }
        }

        /// <summary>
        /// The centre of the shown part, as a share of the whole width and height.
        /// </summary>
        public double CentreX
        {
            get => centreX;
            private set => SetProperty(ref centreX, value);
        }

        public double CentreY
        {
            get => centreY;
            private set => SetProperty(ref centreY, value);
        }

        public ICommand ZoomInX { get; }

        public ICommand ZoomOutX { get; }

        public ICommand ZoomInY { get; }

        public ICommand ZoomOutY { get; }

        public ICommand ZoomOutFull { get; }

        public ICommand UndoZoom { get; }

        public ICommand ZoomSliderButtonRelease { get; }

        public ICommand ZoomMarquee { get; }

        public ICommand Pointer { get; }

        public ICommand MouseEvent { get; }

        public ICommand CloseOverview { get; }

        public bool IsZoomMarquee
        {
            get => isZoomMarquee;
            private set
            {
                if (!SetProperty(ref isZoomMarquee, value))
                    return;
                RaisePropertyChanged(nameof(IsPointer));
                RaisePropertyChanged(nameof(Cursor));
            }
        }

        public bool IsPointer => !isZoomMarquee;

        public Cursors Cursor => isZoomMarquee ? Cursors.Zoom : Cursors.Normal;

        public Size Size
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        /// <summary>
        /// The overview picture of the whole waveform; none until the engine draws one.
        /// </summary>
        public IImage Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

        /// <summary>
        /// Zooms to the factors as one change that can be undone.
        /// </summary>
        public void Zoom(EngineeringNumber x, EngineeringNumber y)
        {
            // Compares values, not instances, so an unchanged pair leaves the undo stack as it is.
            if (x.Value == zoomX.Value && y.Value == zoomY.Value)
                return;
            undo.Push((zoomX, zoomY));
            SetZoom(x, y);
        }

        private void SetZoom(EngineeringNumber x, EngineeringNumber y)
        {
            SetProperty(ref zoomX, x, nameof(ZoomX));
            SetProperty(ref zoomY, y, nameof(ZoomY));
            ((ActionCommand)UndoZoom).RaiseCanExecuteChanged();
        }

        private void OnMouse(MouseInput input)
        {
            // Only left-button input counts. A zero size is skipped so that no position is divided
            // by it.
            if (!input.Is(MouseButtons.Left) || size.Width <= 0 || size.Height <= 0)
                return;
            // The click's share of the width, held to 0..1: with width 200, x 50 gives 0.25 and x
            // 250 gives 1.
            CentreX = Math.Max(0, Math.Min(1, input.Location.X / (double)size.Width));
            CentreY = Math.Max(0, Math.Min(1, input.Location.Y / (double)size.Height));
        }

        private static EngineeringNumber Step(EngineeringNumber zoom, int steps, double max)
        {
            // Converts the factor to its place on the 1, 2, 5 scale, moves by the given number of
            // places, converts back and limits the result.
            return Limit(Factor(OneTwoFiveScaler.ScaleIndexToValue(OneTwoFiveScaler.ScaleValueToIndex(zoom.Value) + steps)), max);
        }

        /// <summary>
        /// Clamps into 1..max: 0.5 becomes 1, and 200 with a max of 100 becomes 100.
        /// </summary>
        private static EngineeringNumber Limit(EngineeringNumber zoom, double max) => Factor(Math.Max(1, Math.Min(max, zoom.Value)));

        private static EngineeringNumber Factor(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
