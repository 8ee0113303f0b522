/*
 * Lays out a grid of viewport views inside an AppKit view, placing each one from the splitter
 * ratios held by a ViewportGridViewModel. The constructor builds a container view, subscribes to
 * the view model's viewport and splitter collections, and creates one view per viewport and one
 * handle view per splitter, kept in two dictionaries keyed by view model. Every collection change,
 * splitter drag event or frame resize ends in SetSplittersAsRelationships, which recomputes each
 * viewport frame from the ratio arrays. During a drag, a shared resize-handle overlay is shown,
 * moved and removed in step with the splitter's reported state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Converters;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.Helpers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports;
using CGPoint = CoreGraphics.CGPoint;
using CGRect = CoreGraphics.CGRect;
using CGSize = CoreGraphics.CGSize;
using NSView = AppKit.NSView;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;
namespace SerialDecodingViews
{
    public class ViewportGridView2 : NSView
    {
        private readonly IViewLocator _viewLocator;

        /// <summary>
        /// Owns the container view and the drag overlay, and is disposed last in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        private readonly int _rows;
        private readonly double _splitterSize;

        private ViewportGridViewModel _viewportGrid;

        /// <summary>
        /// Receives every grid size reported by the view model; layout itself reads FrameSize
        /// instead.
        /// </summary>
        private Size _size;
        /// <summary>
        /// One view per viewport view model; layout throws if a viewport in the grid has no entry
        /// here.
        /// </summary>
        private readonly Dictionary<ViewportViewModel, NSView> _viewports;
        private readonly Dictionary<ViewportGridSplitterViewModel, GridSplitterHandleView> _splitters;
        private NSView _viewportsView;
        private NSTrackingArea _trackingArea;
        /// <summary>
        /// The single overlay shared by all splitters; it is added to this view when a drag starts
        /// and removed when it ends.
        /// </summary>
        private readonly ResizeHandleControl _splitterView;

        /// <summary>
        /// Truncates the frame to whole points, so a width of 300.7 is used as 300 in every layout
        /// calculation.
        /// </summary>
        public Size FrameSize => new Size((int) Frame.Width, (int)Frame.Height);

        public ViewportGridView2(ViewportGridViewModel viewportGrid)
        {
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            _disposables = new CompositeDisposable();
            
            // Gap reserved on each side of a viewport that borders a draggable splitter.
            _splitterSize = ConstantTable.d(5);
            _viewports = new Dictionary<ViewportViewModel, NSView>();
            _splitters = new Dictionary<ViewportGridSplitterViewModel, GridSplitterHandleView>();
            
            // A missing or non-numeric flag value makes TryParse fail, so the row count falls back
            // to 4.
            if (!int.TryParse(FeatureFlag.GetValue("ViewportGridRows"), out _rows))
            {
                _rows = 4;
            }

            TranslatesAutoresizingMaskIntoConstraints = false;

            // The container must exist before Initialize, because InsertSplitters adds each handle
            // view to it.
            InitializeViewportsView();

            Initialize(viewportGrid);

            _splitterView = new ResizeHandleControl(ThemeArgs.GridSplitterHandle);
            _disposables.Add(_splitterView);
        }

        private void InitializeViewportsView()
        {
            // Splitter handles live in this container, while viewport views are added straight to
            // this view after it and so sit above it in subview order.
            _viewportsView = new NSView{TranslatesAutoresizingMaskIntoConstraints = false};

            AddSubview(_viewportsView);

            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_viewportsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_viewportsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_viewportsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_viewportsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });

            _disposables.Add(_viewportsView);
        }

        #region Initialize

        private void Initialize(ViewportGridViewModel viewportGrid)
        {
            _viewportGrid = viewportGrid;

            _size = _viewportGrid.Size;

            _viewportGrid.Viewports.CollectionChanged += ViewportOnCollectionChanged;
            _viewportGrid.HorizontalSplitters.CollectionChanged += OnSplitterCollectionChanged;
            _viewportGrid.VerticalSplitters.CollectionChanged += OnSplitterCollectionChanged;

            // The Size subscription is handed to the view model's ShouldDispose rather than to
            // _disposables, and Dispose does not detach it.
            _viewportGrid.ShouldDispose(_viewportGrid.AttachMethodUp(() => _viewportGrid.Size, OnGridSizeChanged));

            // Splitters are inserted before viewports, and layout runs only after both, because
            // SetSplittersAsRelationships throws for any viewport that has no view yet.
            InsertSplitters(_viewportGrid.HorizontalSplitters.ToList());
            InsertSplitters(_viewportGrid.VerticalSplitters.ToList());

            InsertViewports(_viewportGrid.Viewports.ToList());

            SetSplittersAsRelationships();
        }

        private void OnGridSizeChanged(Size size)
        {
            _size = size;
        }

        private void OnSplitterCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewItems may be null; InsertSplitters then does nothing.
                    InsertSplitters(args.NewItems);
                    break;
                // A Reset event carries no OldItems, so the splitters that neither collection
                // still holds are removed instead.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    Remove(args.OldItems ?? _splitters.Keys.Except(_viewportGrid.HorizontalSplitters.Concat(_viewportGrid.VerticalSplitters)).ToList());
                    break;
                default:
                    break;
            }

            // Runs for every action, including unhandled ones, so frames always reflect the
            // current splitter ratios.
            SetSplittersAsRelationships();
        }

        #endregion

        #region Splitter Methods

        private void Remove(IEnumerable oldItems)
        {
            foreach (var item in oldItems)
            {
                // Non-splitter items and splitters without a handle view are skipped, so removing
                // the same splitter twice is harmless.
                if (!(item is ViewportGridSplitterViewModel splitter))
                {
                    continue;
                }

                if (!_splitters.TryGetValue(splitter, out var split))
                {
                    continue;
                }

                split.RemoveFromSuperviewWithoutNeedingDisplay();

                _splitters.Remove(splitter);

                // Detaching the handler before Dispose stops a disposed handle from driving
                // layout.
                split.SplitterChanged -= OnSplitterChanged;

                split.Dispose();
            }
        }

        private void InsertSplitters(IList newItems)
        {
            // OfType drops any item that is not a splitter view model.
            var splits = newItems?.OfType<ViewportGridSplitterViewModel>().ToArray();

            if (splits is null)
            {
                return;
            }

            foreach (var t in splits)
            {
                var split = new GridSplitterHandleView(t, ThemeArgs.GridSplitter);

                _viewportsView.AddSubview(split);

                // Each new handle is sized to the grid's current frame; later resizes update it
                // through UpdateSplitterLayout.
                split.SetViewportSize(FrameSize);
                
                split.SplitterChanged += OnSplitterChanged;

                // The indexer replaces an existing entry for the same splitter instead of
                // throwing.
                _splitters[t] = split;
            }
        }

        private void OnSplitterChanged(SplitterHandleInfo info)
        {
            var splitter = info.Target;
            
            // States in the switch return early; any other state falls through and only moves the
            // overlay to the splitter's handle origin.
            switch (info.State)
            {
                case SplitterHandleState.Pressed:
                case SplitterHandleState.Starting:

                    // Pressed or Starting places the overlay at the splitter's handle origin
                    // before any movement.
                    ShowResizeHandle(((ResizeHandleControl)info.Target).IsHorizontal, splitter.GetHandleOrigin());

                    return;
                
                case SplitterHandleState.Released:
                case SplitterHandleState.Finished:

                    // On release the splitter's frame is moved to its final position, the overlay
                    // is removed, and all viewport frames are rebuilt from the new ratios.
                    splitter.UpdateFrameOrigin();

                    _splitterView.RemoveFromSuperview();

                    SetSplittersAsRelationships();
                    
                    return;
                    
                case SplitterHandleState.Changed:
                case SplitterHandleState.Dragging:

                    // While dragging, frames are rebuilt on every event, so viewports follow the
                    // splitter live.
                    splitter.UpdateFrameOrigin();

                    SetSplittersAsRelationships();
                    
                    return;
            }

            MoveResizeHandle(splitter.GetHandleOrigin());
        }

        /// <summary>
        /// Show the resize handle across the grid, starting at the given point.
        /// </summary>
        private void ShowResizeHandle(bool horizontal, Point e)
        {
            _splitterView.IsHorizontal = horizontal;

            // A horizontal overlay takes the grid's height as thickness, and a vertical one takes
            // the width.
            _splitterView.Thickness = horizontal ? FrameSize.Height : FrameSize.Width;

            AddSubview(_splitterView);
            
            MoveResizeHandle(e);
        }

        private void MoveResizeHandle(Point e)
        {
            _splitterView.SetFrameOrigin(PointConversionExtensions.ToCGPoint(e));
        }

        #endregion

        #region Init NSView Relationship Splitters

        /// <summary>
        /// Set all the viewport frames from the splitter ratios.
        /// </summary>
        private void SetSplittersAsRelationships()
        {
            // Horizontal splitter ratios bound viewport columns along X, and vertical ones bound
            // rows along Y, in collection order.
            var horizontalSplits = _viewportGrid.HorizontalSplitters.Select(x => x.AxisRatioValue).ToArray();

            var verticalSplits = _viewportGrid.VerticalSplitters.Select(x => x.AxisRatioValue)
                .Select(x => x).ToArray();

            // Iterates the view model's viewports, not the dictionary, so after a Reset that
            // leaves viewports without views this throws.
            foreach (var viewport in _viewportGrid.Viewports)
            {
                if (_viewports.TryGetValue(viewport, out var view))
                {
                     SetSplitterState(viewport, view, horizontalSplits, verticalSplits);
                }
                else
                {
                    throw new Exception("Viewport exists in grid viewmodel but no view created");
                }
            }
        }

        /// <summary>
        /// Called from SetFrameSize, so viewport frames and splitter insets follow every resize.
        /// </summary>
        public void UpdateSplitterLayout()
        {
            SetSplittersAsRelationships();

            foreach (var view in _viewportsView.Subviews.OfType<GridSplitterHandleView>())
            {
                // The second argument is compared with each splitter's ViewportIndex: 1 for the
                // leading inset, 2 for the trailing one.
                view.LeadingInset = GetAxis(view, 1);
                view.TrailingInset = GetAxis(view, 2);

                view.SetViewportSize(FrameSize);
            }
        }

        // Inset of a splitter in a utility grid, stretched over the rows for the matching viewport.
        private double GetAxis(GridSplitterHandleView view, int value)
        {
            var width = 0;
            var height = 0;

            // Outside a utility grid both values stay 0, so every inset is zero.
            if (_viewportGrid.IsUtilityViewportGrid)
            {
                width = ButtonDimensions.DefaultImageSize.Width;
                // With a 20-point image this gives 26; when ViewportIndex matches and _rows is 4
                // it becomes 104.
                height = ButtonDimensions.DefaultImageSize.Height + 6;

                if (view.ViewportIndex == value)
                {
                    height *= _rows;
                }
            }

            // Horizontal splitters get the image width as inset, vertical ones the possibly
            // multiplied height.
            return ((ResizeHandleControl)view).IsHorizontal ? width : height;
        }

        #endregion
        
        #region Init NSView Viewport Frames

        /// <summary>
        /// Sets the viewport view to its height, width and origin within the grid.
        /// </summary>
        private void SetSplitterState(ViewportViewModel viewport, NSView view, double[] horizontalSplits,
            double[] verticalSplits)
        {
            // Start ratios are clamped at 0 and end ratios at 1. With horizontal ratios [0.3,
            // 0.6], X = 1 and width span 1 give left 0.3 and right 0.6.
            var leftRatio = Math.Max(GetYPosition(viewport.Location.X, horizontalSplits), 0.0);

            var topRatio = Math.Max(GetYPosition(viewport.Location.Y, verticalSplits), 0.0);

            var rightRatio = Math.Min(GetYFrameByRel(viewport.Location.X, viewport.Span.Width, horizontalSplits), 1.0);

            var bottomRatio = Math.Min(GetYFrameByRel(viewport.Location.Y, viewport.Span.Height, verticalSplits), 1.0);

            // Each ratio, or ratio difference, is converted into points within the truncated frame
            // size.
            var x = (nfloat) ViewportSizeConverter.Map(1.0, FrameSize.Width, leftRatio);

            var y = (nfloat) ViewportSizeConverter.Map(1.0, FrameSize.Height, topRatio);

            var width = (nfloat) ViewportSizeConverter.Map(1.0, FrameSize.Width, rightRatio - leftRatio);

            var height = (nfloat) ViewportSizeConverter.Map(1.0, FrameSize.Height, bottomRatio - topRatio);

            // Locations of all viewports are passed to the helper so it can decide, per side,
            // whether a neighbouring draggable splitter lies there.
            int[] rows = _viewportGrid.Viewports
                .Select(v => v.Location.Y).ToArray();
            
            int[] cols = _viewportGrid.Viewports
                .Select(v => v.Location.X).ToArray();

            // Only splitters that can be dragged are drawn between viewports
            var verticalIndexes = _viewportGrid.VerticalSplitters.Where(s => s.CanDrag).Select(s => s.Index).ToArray();
            var horizontalIndexes = _viewportGrid.HorizontalSplitters.Where(s => s.CanDrag).Select(s => s.Index).ToArray();

            var splitterAbove = ViewportSplitterHelper.IsSplitterAbove(viewport.Location.Y, rows, verticalIndexes);

            var splitterBelow = ViewportSplitterHelper.IsSplitterBelow(viewport.Location.Y, rows, verticalIndexes);

            var left = ViewportSplitterHelper.IsSplitterToLeft(viewport.Location.X, cols, horizontalIndexes);

            var right = ViewportSplitterHelper.IsSplitterBelow(viewport.Location.X, cols, horizontalIndexes);

            // A splitter on the left or top shifts the origin inward by one gap.
            var leftOffset = (nfloat) (left ? _splitterSize : 0.0);

            var topOffset = (nfloat) (splitterAbove ? _splitterSize : 0.0);

            double heightAdjust = 0.0, widthAdjust = 0.0;

            // Each bordering splitter takes one gap off the size, so a 300-point cell with
            // splitters on both sides becomes 300 minus two gaps wide.
            if (splitterAbove)
            {
                heightAdjust -= _splitterSize;
            }

            if (splitterBelow)
            {
                heightAdjust -= _splitterSize;
            }

            if (left)
            {
                widthAdjust -= _splitterSize;
            }

            if (right)
            {
                widthAdjust -= _splitterSize;
            }

            view.SetFrameSize(new CGSize((double) width + widthAdjust, (double) height + heightAdjust));

            var frameSize = FrameSize;

            // AppKit's default origin is bottom-left, so the top-based offset is flipped. With
            // frame height 400, y 100, height 200 and splitters above and below, originY is 400
            // minus (100 plus gap) minus (200 minus two gaps), which is 100 plus one gap.
            var originY = (double) ((nfloat) frameSize.Height - (topOffset + y)) - ((double) height + heightAdjust);

            view.SetFrameOrigin(new CGPoint((double) (x + leftOffset), originY));
        }

        // Return the ratio at which the viewport starts.
        private double GetYPosition(int value, double[] ratios)
        {
            // Column or row 0 always starts at ratio 0. Otherwise ratio value minus one is used,
            // so with ratios [0.3, 0.6] value 2 gives 0.6 and value 3 gives 1.0.
            if (value == 0)
            {
                return 0.0;
            }

            int index = value - 1;

            if (index <= ratios.Length - 1)
            {
                return ratios[index];
            }

            return 1.0;
        }
        
        // Return the ratio at which the viewport ends.
        private double GetYFrameByRel(int value, int span, double[] ratios)
        {
            // A span below 1 runs to the far edge. Otherwise the ratio after the last spanned cell
            // is used, so value 0 with span 2 reads index 1, which is 0.6 for ratios [0.3, 0.6].
            if (span < 1)
            {
                return 1.0;
            }

            int index = value + (span - 1);

            if (index <= ratios.Length - 1)
            {
                return ratios[index];
            }

            return 1.0;
        }

        #endregion

        public override void SetFrameSize(CGSize newSize)
        {
            // The base frame must be set first, because the layout below reads FrameSize.
            base.SetFrameSize(newSize);

            UpdateSplitterLayout();

            TrackingAreaEstablish();
        }

        public override void DidChangeBackingProperties()
        {
            // The view model is updated before the base call runs.
            ScreenScaling();

            base.DidChangeBackingProperties();
        }

        private void ScreenScaling()
        {
            // With no window the factor defaults to 1.0, and the same factor is given to both
            // axes.
            var scale = Window?.BackingScaleFactor;

            double size = scale.HasValue ? (double) scale.Value : 1.0;
            
            _viewportGrid.SetScaleFactor(size, size);
        }

        #region Initialize Viewports

        private void ViewportOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InsertViewports(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveViewports(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RemoveViewports(e.OldItems);
                    InsertViewports(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset removes every view, and the layout call below throws if the collection
                    // still holds viewports after that.
                    RemoveViewports(_viewports.Keys.ToList());
                    break;
                default:
                    break;
            }

            SetSplittersAsRelationships();
        }

        private void InsertViewports(IEnumerable newItems)
        {
            foreach (var viewport in newItems.OfType<ViewportViewModel>())
            {
                // Viewports whose located view is not an NSView are skipped and never enter the
                // dictionary.
                var newView = _viewLocator.CreateView(viewport.GetType(), viewport) as NSView;

                if (newView == null)
                {
                    continue;
                }

                AddSubview(newView);

                newView.TranslatesAutoresizingMaskIntoConstraints = false;

                // Add throws if the same viewport view model is inserted twice.
                _viewports.Add(viewport, newView);
            }

            // New views get the backing scale at once when already in a window; otherwise
            // DidChangeBackingProperties applies it later.
            if (Window != null)
            {
                ScreenScaling();
            }
        }

        private void RemoveViewports(IEnumerable oldItems)
        {
            foreach (var viewport in oldItems.OfType<ViewportViewModel>())
            {
                if (!_viewports.TryGetValue(viewport, out var view))
                {
                    continue;
                }

                view.RemoveFromSuperviewWithoutNeedingDisplay();

                _viewports.Remove(viewport);

                view.Dispose();
            }
        }

        #endregion

        private void TrackingAreaEstablish()
        {
            var view = Superview;

            // Without a superview no tracking area is made; the next SetFrameSize tries again.
            if (view is null)
            {
                return;
            }

            // The previous area is removed and disposed first, so only one area at a time is
            // attached to the container.
            if (_trackingArea != null)
            {
                _viewportsView.RemoveTrackingArea(_trackingArea);
                _trackingArea.Dispose();
                _trackingArea = null;
            }

            // The area covers this view's bounds, is attached to the container, and reports mouse
            // enter and exit to this view while the app is active.
            _trackingArea = new NSTrackingArea(new CGRect(0, 0, Frame.Size.Width, Frame.Size.Height),
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp |
                NSTrackingAreaOptions.AssumeInside | NSTrackingAreaOptions.ActiveWhenFirstResponder, this, null);

            _viewportsView.AddTrackingArea(_trackingArea);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before views are removed, so later collection changes
                // cannot rebuild views into a disposed grid.
                _viewportGrid.Viewports.CollectionChanged -= ViewportOnCollectionChanged;
                
                _viewportGrid.HorizontalSplitters.CollectionChanged -= OnSplitterCollectionChanged;
                
                _viewportGrid.VerticalSplitters.CollectionChanged -= OnSplitterCollectionChanged;

                RemoveViewports(_viewports.Keys.ToList());
                
                // Splitters are removed through the view model's current lists, and Remove skips
                // any without a handle view.
                Remove(_viewportGrid.HorizontalSplitters.ToList());
                
                Remove(_viewportGrid.VerticalSplitters.ToList());

                if (_trackingArea != null)
                {
                    _viewportsView.RemoveTrackingArea(_trackingArea);
                    _trackingArea.Dispose();
                }
                
                // Disposes the container and the overlay registered in the constructor.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
