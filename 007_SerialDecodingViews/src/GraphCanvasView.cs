/*
 * Shows a bitmap published by GraphViewModel and forwards mouse, drag, wheel and hover input to
 * the model's commands, hosting a rulers view, a zoom overview view and a tooltip popup over it.
 * Bindings attached in the constructor push image, scale, tooltip and cursor changes from the
 * model into the view, and the view writes its own size back into the model's Size, multiplied by
 * the scale factors. Input points are turned into graph pixels by flipping Y to a top-left origin
 * and multiplying by ScaleFactorX and ScaleFactorY; UpdateTooltipPosition runs that mapping in
 * reverse. Subscriptions and child views go into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.OptionsPanel;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
    public class GraphCanvasView : NSView
    {
        /// <summary>
        /// Resolved once for the type; used to move the bitmap swap onto the main thread and to
        /// schedule the delayed tooltip repositioning.
        /// </summary>
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>
            ("VelbebexIoC.DefaultInstanceName");
        private static readonly IOptionsPanelService OptionsPanelSvc = VelbebexIoC.Default.Resolve<IOptionsPanelService>
            ("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Holds the binding subscriptions, the popup and both child views, so one Dispose call in
        /// Dispose releases them all.
        /// </summary>
        private readonly CompositeDisposable _viewDisposable = new CompositeDisposable();
        private NSTextField _tooltip;
        private NSTrackingArea _trackingArea;
        private PopupContainer _tooltipPopup;
        private RulersView _rulersMeasurmentView;
        private ZoomOverviewView _zoomOverviewView;
        private LayerBackedView _containerView;
        /// <summary>
        /// Set by the zoom overview's hover event; while true, MouseEntered and MouseExited return
        /// at once and the model gets no enter or leave input.
        /// </summary>
        private Boolean _zoomHover;
        /// <summary>
        /// The converted image DrawRect paints; this view owns it, replaces and disposes it on the
        /// main thread, and disposes the last one in Dispose.
        /// </summary>
        private CoreGraphics.CGImage _bitmap;
        /// <summary>
        /// Stays false until Layout has placed the rulers view once; after that Layout no longer
        /// moves it.
        /// </summary>
        private Boolean _initialised;
        private readonly GraphViewModel _viewModel;

        /// <summary>
        /// Subviews are built before the bindings because the tooltip binding targets _tooltip;
        /// Invalidate comes last, so any change the model raises from it reaches bindings that are
        /// already attached.
        /// </summary>
        public GraphCanvasView(GraphViewModel viewModel)
        {
            _viewModel = viewModel;
            _initialised = false;
            CreateSubviews();
            InitializeViewModel();
            _viewModel.Invalidate();
        }

        private void CreateSubviews()
        {
            // The container is pinned to all four edges below; the rulers and zoom views live in
            // it, and HitTestSubview searches only its subviews, while the tooltip popup is added
            // to this view directly.
            _containerView = new LayerBackedView {TranslatesAutoresizingMaskIntoConstraints = false};
            AddSubview(_containerView);

            // A read-only label with no border, bezel or background, so only its text shows inside
            // the popup body.
            _tooltip = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bordered = false,
                Alignment = NSTextAlignment.Left,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                DrawsBackground = false
            };

            _tooltipPopup = new PopupContainer
            {
                DisplayText = "Graph Tooltip",
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsModal = false,
                IsOpen = false,
                Index = 22
            };
            _viewDisposable.Add(_tooltipPopup);

            var locator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            // The locator picks a view for the runtime type of the child model; the result must be
            // a RulersView, since it is used below without a null check.
            _rulersMeasurmentView =
                locator.CreateView(_viewModel.RulersMeasurementViewModel.GetType(),
                    _viewModel.RulersMeasurementViewModel) as RulersView;

            _viewDisposable.Add(_rulersMeasurmentView);
            _rulersMeasurmentView.Index = 22;
            _containerView.AddSubview(_rulersMeasurmentView);

            _zoomOverviewView = locator.CreateView(_viewModel.ZoomOverviewViewModel.GetType(),
                _viewModel.ZoomOverviewViewModel) as ZoomOverviewView;

            _viewDisposable.Add(_zoomOverviewView);
            _zoomOverviewView.IsActive = true;
            _zoomOverviewView.Index = 22;
            // Unsubscribed in Dispose.
            _zoomOverviewView.IsHoverChanged += ZoomViewHoverHandler;
            _containerView.AddSubview(_zoomOverviewView);

            _tooltipPopup.ThemedBody.AddSubview(_tooltip);
            // Insets the label 10 points from each side of the popup body; the right and bottom
            // constants are negative because those edges move inward.
            _tooltipPopup.ThemedBody.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_tooltip, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    _tooltipPopup.ThemedBody, NSLayoutAttribute.Top, 1f, 10f),
                NSLayoutConstraint.Create(_tooltip, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    _tooltipPopup.ThemedBody, NSLayoutAttribute.Left, 1f, 10f),
                NSLayoutConstraint.Create(_tooltip, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    _tooltipPopup.ThemedBody, NSLayoutAttribute.Right, 1f, -10f),
                NSLayoutConstraint.Create(_tooltip, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    _tooltipPopup.ThemedBody, NSLayoutAttribute.Bottom, 1f, -10f)
            });

            AddSubview(_tooltipPopup);

            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_containerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(_containerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(_containerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(_containerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Bottom, 1f, 0f)
            });
        }

        private void ZoomViewHoverHandler(Boolean isHover)
        {
            _zoomHover = isHover;
        }

        /// <summary>
        /// Each AttachMethodUp call subscribes one handler to one model property; the returned
        /// disposables end those subscriptions when _viewDisposable is disposed.
        /// </summary>
        private void InitializeViewModel()
        {
            _viewDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Image, UpdateCurrentImage));
            _viewDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ScaleFactorX, UpdateScaleFactorX));
            _viewDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ClickInfoVisibility, UpdateClickInfoVisibility));
            _viewDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.TooltipLocation, UpdateTooltipLocation));
            // The tooltip text comes from TooltipMsg passed through FormatTooltip, which gets that
            // value as its first item.
            _viewDisposable.Add(_tooltip.Localize(() => _tooltip.StringValue, _viewModel,
                new Expression<Func<object>>[] {() => _viewModel.TooltipMsg}, FormatTooltip));
            _viewDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Cursor,
                cursor => CursorManager.ApplyCursor(cursor)));
        }

        /// <summary>
        /// Example: Size 2000x1000 with both scale factors 2 gives a 1000x500 point rect. A
        /// previous tracking area is removed and disposed first, so only one from this method stays
        /// registered.
        /// </summary>
        public override void ViewWillMoveToWindow(NSWindow newWindow)
        {
            var x = Bounds.X;
            var y = Bounds.Y;
            // The tracking rect is the model's pixel size turned back into view points, placed at
            // this view's Bounds origin, which is in this view's own coordinates.
            var width = _viewModel.Size.Width / _viewModel.ScaleFactorX;
            var height = _viewModel.Size.Height / _viewModel.ScaleFactorY;
            var rect = new CGRect(x, y, width, height);

            if (_trackingArea != null)
            {
                RemoveTrackingArea(_trackingArea);
                _trackingArea.Dispose();
            }

            // Reports enter, exit and cursor updates, only while the window is key.
            _trackingArea = new NSTrackingArea(rect,
                (NSTrackingAreaOptions.MouseEnteredAndExited
                 | NSTrackingAreaOptions.CursorUpdate
                 | NSTrackingAreaOptions.ActiveInKeyWindow),
                this, null);

            AddTrackingArea(_trackingArea);
        }

        /// <summary>
        /// Base cursor handling runs only while the arrow cursor is current, so a cursor applied
        /// through CursorManager is left as it is.
        /// </summary>
        public override void CursorUpdate(NSEvent theEvent)
        {
            if (NSCursor.CurrentCursor != NSCursor.ArrowCursor) return;
            base.CursorUpdate(theEvent);
        }

        /// <summary>
        /// Waits until both this view and the rulers view have non-zero width, then centres the
        /// rulers horizontally with their top edge 21 points below this view's top. Example: frame
        /// 800x600 and rulers 200x40 give origin (300, 539).
        /// </summary>
        public override void Layout()
        {
            if (!_initialised)
            {
                var frame = Frame;

                if (Math.Abs(frame.Width) > 0)
                {
                    frame = _rulersMeasurmentView.Frame;

                    if (Math.Abs(frame.Width) > 0)
                    {
                        _rulersMeasurmentView.SetFrameOrigin(new CGPoint((Frame.Width - _rulersMeasurmentView.Frame.Width) / 2,
                            Frame.Height - _rulersMeasurmentView.Frame.Height - 21));
                        _initialised = true;
                    }
                }
            }

            base.Layout();
        }

        /// <summary>
        /// Null images are ignored. The conversion and disposal run on the calling thread, and the
        /// image must implement IDisposable, since the cast throws otherwise.
        /// </summary>
        private void UpdateCurrentImage(IImage image)
        {
            if (image == null) return;

            // The old CGImage is released on the main thread once it has been replaced, and the
            // source image is disposed once it has been converted. This view takes ownership of
            // every image the model publishes.
            var newBitmap = ThemeColorExtensions.ToCGImage(image);
            ((IDisposable) image).Dispose();
            // The change notification may arrive off the main thread, and the bitmap swap and
            // NeedsDisplay must happen on the main thread.
            Synchronizer.InvokeOnMainThread(() =>
            {
                // The new bitmap is stored before the old one is disposed; both this and DrawRect
                // run on the main thread, so drawing never sees a disposed bitmap.
                var oldBitmap = _bitmap;
                _bitmap = newBitmap;
                oldBitmap?.Dispose();
                NeedsDisplay = true;
            });
        }

        /// <summary>
        /// Nothing is drawn until the first image arrives.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            if (_bitmap == null) return;

            var context = NSGraphicsContext.CurrentContext.CGContext;
            // Turns off smoothing, so each point takes plain sampled pixels when the bitmap size
            // differs from the bounds, for example a 1600x1200 bitmap drawn into 800x600 points at
            // scale 2.
            context.InterpolationQuality = CGInterpolationQuality.None;
            // The whole bitmap is stretched into the bounds; drawing is clipped to the dirty rect.
            context.DrawImage(Bounds, _bitmap);
        }

        /// <summary>
        /// Ignores the value passed in and reads TooltipLocation from the model again.
        /// </summary>
        private void UpdateTooltipLocation(Point point)
        {
            UpdateTooltipPosition(_viewModel.TooltipLocation.X, _viewModel.TooltipLocation.Y);
        }

        /// <summary>
        /// Rebuilds the model's pixel size from the current frame and both factors; the casts
        /// truncate. Example: frame 800x600, ScaleFactorX 2, ScaleFactorY 1 gives Size(1600, 600);
        /// 333.3 at 1.5 gives 499. Only ScaleFactorX is bound here.
        /// </summary>
        private void UpdateScaleFactorX(Double scale)
        {
            _viewModel.Size = new Size((int) (Frame.Width * _viewModel.ScaleFactorX),
                (int) (Frame.Height * _viewModel.ScaleFactorY));
        }

        /// <summary>
        /// When shown, the label is sized to its current text before positioning, so the height
        /// used in UpdateTooltipPosition matches the text.
        /// </summary>
        private void UpdateClickInfoVisibility(Boolean isVisible)
        {
            if (isVisible)
            {
                _tooltipPopup.Dismiss();
                _tooltip.SizeToFit();
                UpdateTooltipPosition(_viewModel.TooltipLocation.X, _viewModel.TooltipLocation.Y);
            }
            else
            {
                _tooltipPopup.Hide();
            }
        }

        /// <summary>
        /// Matches the scheduler's action signature with an int state, which is ignored; it only
        /// re-runs the popup's horizontal positioning.
        /// </summary>
        private IDisposable ResetTooltipPosition(IScheduler scheduler, int i)
        {
            _tooltipPopup.PositionHorizontally(3);
            return null;
        }

        /// <summary>
        /// Each resize replaces the tracking area; with InVisibleRect AppKit follows the visible
        /// rect instead of the given rect, and MouseMoved is what enables MouseMoved calls. The
        /// model's Size is updated before the base call. Example: 800x600 at scale 2 gives
        /// Size(1600, 1200).
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            var frame = new CGRect(0, 0, newSize.Width, newSize.Height);

            if (_trackingArea != null)
            {
                RemoveTrackingArea(_trackingArea);
            }

            // Need to add a tracking area to the new frame
            _trackingArea = new NSTrackingArea(frame,
                (NSTrackingAreaOptions.MouseEnteredAndExited
                 | NSTrackingAreaOptions.MouseMoved 
                 | NSTrackingAreaOptions.InVisibleRect),
                this, null);

            AddTrackingArea(_trackingArea);

            _viewModel.Size = new Size((int)(newSize.Width * _viewModel.ScaleFactorX), (int) (newSize.Height * _viewModel.ScaleFactorY));

            base.SetFrameSize(newSize);
        }

        // Mouse controls
        public override void MouseDown(NSEvent theEvent)
        {
            // A popup under the pointer takes the event, and the model is not told about it.
            var result = HitTestSubview(theEvent.LocationInWindow, theEvent.Window.ContentView);
            // Pass the mouse down event to another view first
            if (result != null)
            {
                result.MouseDown(theEvent);
                return;
            }

            // ClickCount 2 goes to the double-click command instead of a down input; a third click
            // in a row, with ClickCount 3, is sent as an ordinary down.
            if (theEvent.ClickCount == 2)
            {
                OnMouseDoubleClick(MouseButtons.Left, theEvent.LocationInWindow);
            }
            else
            {
                OnMouseDown(MouseButtons.Left, theEvent.LocationInWindow);
            }
            
            base.MouseDown(theEvent);
        }

        /// <summary>
        /// The options panel is closed unless the model reports a tool in progress; the up input is
        /// sent in both cases.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            if (_viewModel == null || !_viewModel.IsToolInProgress)
            {
                OptionsPanelSvc.Close();
            }
            
            OnMouseUp(MouseButtons.Left, theEvent.LocationInWindow);
        }

        /// <summary>
        /// Right and other buttons go straight to the model as Right and Middle, without the popup
        /// hit test.
        /// </summary>
        public override void RightMouseDown(NSEvent theEvent)
        {
            OnMouseDown(MouseButtons.Right, theEvent.LocationInWindow);
            base.RightMouseDown(theEvent);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            OnMouseUp(MouseButtons.Right, theEvent.LocationInWindow);
            base.RightMouseUp(theEvent);
        }

        public override void OtherMouseDown(NSEvent theEvent)
        {
            OnMouseDown(MouseButtons.Middle, theEvent.LocationInWindow);
            base.OtherMouseDown(theEvent);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            OnMouseUp(MouseButtons.Middle, theEvent.LocationInWindow);
            base.OtherMouseUp(theEvent);
        }

        /// <summary>
        /// Every drag, whatever the button, goes through OnMouseMove to MoveEvent rather than
        /// MouseEvent.
        /// </summary>
        public override void MouseDragged(NSEvent theEvent)
        {
            OnMouseMove(theEvent);
            base.MouseDragged(theEvent);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            OnMouseMove(theEvent);
            base.RightMouseDragged(theEvent);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            OnMouseMove(theEvent);
            base.OtherMouseDragged(theEvent);
        }

        /// <summary>
        /// Crossing from the zoom overview back onto the canvas sends nothing. Otherwise a Leave
        /// input goes first, then the model's cursor is applied and EnterEvent runs.
        /// </summary>
        public override void MouseEntered(NSEvent theEvent)
        {
            if (_zoomHover) return;
            OnMouseExited(new CGPoint(-12, -12));
            CursorManager.ApplyCursor(_viewModel.Cursor);
            _viewModel?.EnterEvent.Execute(null);
            base.MouseEntered(theEvent);
        }

        /// <summary>
        /// Sends a Leave input and restores the arrow cursor.
        /// </summary>
        public override void MouseExited(NSEvent theEvent)
        {
            if (_zoomHover) return;
            OnMouseExited(new CGPoint(-28, -28));
            CursorManager.ApplyCursor(Cursors.Arrow);
            base.MouseExited(theEvent);
        }

        /// <summary>
        /// Only PopupContainer subviews of the container are searched, last added first so the
        /// topmost wins; ones with an empty visible rect are skipped. The view argument is the
        /// coordinate space handed to ContainsPointInView. Returns null when none match.
        /// </summary>
        public PopupContainer HitTestSubview(CGPoint locationInWindow, NSView view)
        {
            PopupContainer foundView = null;
            
            foreach (var subview in _containerView.Subviews.OfType<PopupContainer>().Reverse())
                if (subview.VisibleRect() != CGRect.Empty 
                    && subview.ContainsPointInView(locationInWindow, view))
                {
                    foundView = subview;
                    break;
                }
            return foundView;
        }

        /// <summary>
        /// Plain moves go to MouseEvent with no button, unlike drags, which go to MoveEvent.
        /// </summary>
        public override void MouseMoved(NSEvent theEvent)
        {
            var view = HitTestSubview(theEvent.LocationInWindow, theEvent.Window.ContentView);
            
            if (view != null)
            {
                view.MouseMoved(theEvent);
                return;
            }
            
            CursorManager.ApplyCursor(_viewModel.Cursor);
            var input = CreateMouseInput(MouseButtons.None, theEvent.LocationInWindow);
            _viewModel?.MouseEvent.Execute(input);
            base.MouseMoved(theEvent);
        }

        /// <summary>
        /// Over a popup the wheel is dropped, not forwarded. DeltaY is truncated, so a delta of 0.7
        /// is sent as 0.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            var view = HitTestSubview(theEvent.LocationInWindow, theEvent.Window.ContentView);
         
            if (view != null) return;
            
            var input = CreateMouseInput(MouseButtons.None, theEvent.LocationInWindow, (int) theEvent.DeltaY);      
            _viewModel?.WheelScrollEvent.Execute(input);
        }

        private void OnMouseExited(CGPoint location)
        {
            var input = CreateMouseInput(MouseButtons.Leave, location);
            _viewModel?.MouseEvent.Execute(input);
        }

        /// <summary>
        /// When the pointer is inside the tooltip popup, the popup is moved to follow it.
        /// Convert.ToInt32 rounds while the casts below truncate, so 10.6 becomes 11 for the
        /// tooltip and 10 for MoveEvent.
        /// </summary>
        private void OnMouseMove(NSEvent arg)
        {
            var loc = GetLocationInGraph(arg.LocationInWindow);
            var cur = _viewModel.Cursor;

            CursorManager.ApplyCursor(cur);

            if (_tooltipPopup.ContainsPointInView(arg.LocationInWindow, arg.Window.ContentView))
            {
                UpdateTooltipPosition(Convert.ToInt32(loc.X), Convert.ToInt32(loc.Y));
            }

            var input = new MouseInput(new Point((int) loc.X, (int) loc.Y), MouseButtons.Move, 0);
            _viewModel.MoveEvent.Execute(input);
        }

        private MouseInput CreateMouseInput(MouseButtons buttons, CGPoint location, Int32 delta = 0)
        {
            var loc = GetLocationInGraph(location);
            var input = new MouseInput(new Point((int) loc.X, (int) loc.Y), buttons, delta);
            return input;
        }

        /// <summary>
        /// Example: frame height 600, a window point that converts to (100, 150), both scales 2: Y
        /// becomes 600 - 150 = 450, then 900, and X becomes 200, giving (200, 900).
        /// </summary>
        private CGPoint GetLocationInGraph(CGPoint arg)
        {
            //This gives the location in this view, being the point 0,0
            var loc = ConvertPointFromView(arg, null);
            loc.Y = Frame.Height - loc.Y;
            loc.Y *= (nfloat)_viewModel.ScaleFactorY;
            loc.X *= (nfloat)_viewModel.ScaleFactorX;
            return loc;
        }

        /// <summary>
        /// The button is combined with the Down flag; OnMouseUp combines it with Up, and the double
        /// click also uses Down but goes to its own command.
        /// </summary>
        private void OnMouseDown(MouseButtons button, CGPoint arg)
        {
            var input = CreateMouseInput(button | MouseButtons.Down, arg);

            _viewModel?.MouseEvent.Execute(input);
        }

        private void OnMouseDoubleClick(MouseButtons button, CGPoint arg)
        {
            var input = CreateMouseInput(button | MouseButtons.Down, arg);

            _viewModel?.MouseDoubleClick.Execute(input);
        }

        private void OnMouseUp(MouseButtons button, CGPoint arg)
        {
            var input = CreateMouseInput(button | MouseButtons.Up, arg);

            _viewModel?.MouseEvent.Execute(input);
        }

        /// <summary>
        /// Null or empty text yields just the prefix; a non-empty value that is not a string also
        /// does, because the as-cast gives null and concatenating null adds nothing.
        /// </summary>
        private String FormatTooltip(Object[] localizedItems)
        {
            const String prefix = "{}";
            String text;

            if (localizedItems[0] != null && !Equals(localizedItems[0], ""))
            {
                text = localizedItems[0] as String;
            }
            else
            {
                text = "";
            }

            return prefix + text;
        }
        
        /// <summary>
        /// Takes graph pixels and turns them back into view points using the label's size, not the
        /// popup's. Example: height 600, scale 2, label 100x40, point (400, 200) gives origin (150,
        /// 530); at y 20 the first Y, 620, exceeds 560, so it becomes 520.
        /// </summary>
        private void UpdateTooltipPosition(int x, int y)
        {
            NSTextField tooltip = _tooltip;

            // Centre the tooltip horizontally on the point
            nfloat point1X = (nfloat) (x / _viewModel.ScaleFactorX - tooltip.Frame.Width / 2);

            // Place the tooltip above the point, or below it if it would leave the view
            nfloat point1Y = (nfloat) (Frame.Height - y / _viewModel.ScaleFactorY + 30);

            if (point1Y > Frame.Height - tooltip.Frame.Height)
            {
                point1Y = (nfloat) (Frame.Height - y / _viewModel.ScaleFactorY - 30 - tooltip.Frame.Height);
            }

            _tooltipPopup.SetFrameOrigin(new CGPoint(point1X, point1Y));
            // The horizontal reposition runs 10 ms later on the main scheduler, after the origin
            // set here.
            const Int32 delay = 10; //ms
            var time = DateTime.Now + TimeSpan.FromMilliseconds(delay);
            Synchronizer.MainScheduler.Schedule(0, time, ResetTooltipPosition);
        }

        /// <summary>
        /// Unhooks the hover handler and releases the bitmap and the current tracking area before
        /// the bindings and child views in _viewDisposable.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                _zoomOverviewView.IsHoverChanged -= ZoomViewHoverHandler;

                _bitmap?.Dispose();

                if (_trackingArea != null)
                {
                RemoveTrackingArea(_trackingArea);
                _trackingArea.Dispose();
                }

                _viewDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
