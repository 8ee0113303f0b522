/*
 * Draws a draggable splitter handle and turns pointer drags along one axis into a ratio between 0
 * and 1, which it writes to the splitter view model. The view model sends ratio, bound and
 * drag-permission changes back through subscriptions set up in Initialize. The handle repositions
 * itself from the ratio and the viewport size, and reports each drag phase to listeners through
 * SplitterChanged. SetViewportSize must run before dragging or positioning, because both divide by
 * or scale with that size.
 */
using System;
using System.Reactive.Disposables;

using AppKit;

using CoreGraphics;

using Foundation;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.Services.Converters;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Viewports;

namespace SerialDecodingViews
{
   public class GridSplitterHandleView : ResizeHandleControl
   {
      private readonly CompositeDisposable disposables = new CompositeDisposable();
      private readonly double originOffset = 0.0;
      private Point? dragStart;
      private Size viewportSize;
      public event Action<SplitterHandleInfo> SplitterChanged;
      private ViewportGridSplitterViewModel viewModel;
      /// <summary>
      /// Every assignment raises a Dragging notification, including the one Initialize makes during
      /// construction, when no handler can be attached yet.
      /// </summary>
      public double AxisRatio { get => this.axisRatio; private set { this.axisRatio = value; this.SplitterChanged?.Invoke(new SplitterHandleInfo(this, this.AxisRatio, SplitterHandleState.Dragging)); } }
      private double axisRatio;
      public double LeadingInset { get => this.leadingInset; set { this.leadingInset = value; } }
      private double leadingInset;
      public double TrailingInset { get => this.trailingInset; set { this.trailingInset = value; } }
      private double trailingInset;
      public int ViewportIndex => this.viewModel.Index;
      /// <summary>
      /// viewModel is assigned before Initialize because Initialize reads the field, not its
      /// parameter.
      /// </summary>
      public GridSplitterHandleView(ViewportGridSplitterViewModel viewModel, ThemeArgs themeArgs) : base(themeArgs)
      {
        this.viewModel = viewModel;
        this.Initialize(viewModel);
        this.viewModel.Invalidate();
      }
      /// <summary>
      /// The subscriptions go to the view model's ShouldDispose, not the local disposables. The
      /// bound fields are seeded last so they hold current values even if no callback fires.
      /// </summary>
      private void Initialize(ViewportGridSplitterViewModel splitterViewModel)
      {
        base.IsHorizontal = this.viewModel.IsHorizontal;
        this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.UpperValue, this.OnUpperValueChanged));
        this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.LowerValue, this.OnLowerValueChanged));
        this.AxisRatio = this.viewModel.AxisRatioValue;
        this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.CanDrag, this.OnCanDragChanged));
        this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.AxisRatioValue, this.OnAxisRatioChanged));
        this.lowerValue = this.viewModel.LowerValue;
        this.upperValue = this.viewModel.UpperValue;
      }
      private void OnCanDragChanged(bool canDrag)
      {
        this.Hidden = canDrag == false;
      }
      private bool isDragging;
      /// <summary>
      /// When the change comes from outside a drag, listeners get Dragging from the setter and then
      /// Released. During a drag only Dragging is sent.
      /// </summary>
      private void OnAxisRatioChanged(double ratio)
      {
        this.AxisRatio = ratio;
        if (this.isDragging == false)
        {
          this.SplitterChanged?.Invoke(new SplitterHandleInfo(this, this.AxisRatio, SplitterHandleState.Released));
        }
      }
      private double upperValue;
      private double lowerValue;
      private void OnUpperValueChanged(double value)
      {
        this.upperValue = value;
      }
      private void OnLowerValueChanged(double value)
      {
        this.lowerValue = value;
      }
      /// <summary>
      /// A horizontal handle takes the viewport height as its thickness, and a vertical one takes
      /// the width.
      /// </summary>
      public void SetViewportSize(Size size)
      {
        this.viewportSize = size;
        base.Thickness = (base.IsHorizontal ? this.viewportSize.Height : this.viewportSize.Width);
        this.UpdateFrameOrigin();
      }
      public void UpdateFrameOrigin()
      {
        Point origin = this.GetHandleOrigin();
        this.SetFrameOrigin(PointConversionExtensions.ToCGPoint(origin));
      }
      /// <summary>
      /// A null view converts from window coordinates. A detached handle gets an empty point
      /// instead.
      /// </summary>
      private CGPoint ToSuperviewPoint(CGPoint windowPoint)
      {
        NSView superview = this.Superview;
        if (superview == null)
        {
          return CGPoint.Empty;
        }
        return superview.ConvertPointFromView(windowPoint, null);
      }
      private double GetAxisCoordinate(CGPoint point)
      {
        return (double) (base.IsHorizontal ? point.X : point.Y);
      }
      /// <summary>
      /// The method returns early when bit 0 of ButtonMask is set or a drag is already under way,
      /// so a second press cannot restart the drag.
      /// </summary>
      public override void MouseDown(NSEvent theEvent)
      {
        if ((theEvent.ButtonMask & 1) > 0 || this.dragStart.HasValue)
        {
          return;
        }
        this.dragStart = PointConversionExtensions.ToPoint(this.ToSuperviewPoint(theEvent.LocationInWindow));
        this.isDragging = true;
        this.SplitterChanged?.Invoke(new SplitterHandleInfo(this, this.AxisRatio, SplitterHandleState.Starting));
      }
      /// <summary>
      /// AxisRatio is not set here. It follows through OnAxisRatioChanged, which Initialize
      /// attached to AxisRatioValue.
      /// </summary>
      public override void MouseDragged(NSEvent theEvent)
      {
        if ((theEvent.ButtonMask & 1) > 0 || this.dragStart.HasValue == false)
        {
          return;
        }
        CGPoint location = this.ToSuperviewPoint(theEvent.LocationInWindow);
        double position = this.GetAxisCoordinate(location);
        // Map takes the extent and 1.0 in the opposite order from its call in GetHandleOrigin.
        double ratio = ViewportSizeConverter.Map(base.IsHorizontal ? this.viewportSize.Width : this.viewportSize.Height, 1.0, position);
        double leadingRatio = base.IsHorizontal ? this.LeadingInset / this.viewportSize.Width : this.LeadingInset / this.viewportSize.Height;
        double trailingRatio = base.IsHorizontal ? this.TrailingInset / this.viewportSize.Width : this.TrailingInset / this.viewportSize.Height;
        // Flipping the vertical ratio matches the size minus offset in GetHandleOrigin.
        if (base.IsHorizontal == false)
        {
          ratio = 1.0 - ratio;
        }
        // The ratio is clamped to [lowerValue + trailingRatio, upperValue − leadingRatio], and Max
        // wins if that range is inverted. Example: width 1000, LeadingInset 50 and TrailingInset
        // 20 give 0.05 and 0.02. With bounds 0 and 1 the range is [0.02, 0.95], so a ratio of 0.99
        // becomes 0.95.
        this.viewModel.AxisRatioValue = System.Math.Max(this.lowerValue + trailingRatio, System.Math.Min(this.upperValue - leadingRatio, ratio));
      }
      /// <summary>
      /// The method resets the drag state, runs UserSetRatioManually and then reports Finished with
      /// the final ratio.
      /// </summary>
      public override void MouseUp(NSEvent theEvent)
      {
        if ((theEvent.ButtonMask & 1) > 0)
        {
          return;
        }
        this.isDragging = false;
        this.dragStart = default(Point?);
        this.viewModel.UserSetRatioManually.Execute(null);
        this.SplitterChanged?.Invoke(new SplitterHandleInfo(this, this.AxisRatio, SplitterHandleState.Finished));
      }
      public override void SetFrameSize(CGSize newSize)
      {
        base.SetFrameSize(newSize);
        this.UpdateTrackingArea();
      }
      /// <summary>
      /// The old tracking area is removed and replaced by one covering the superview's size.
      /// Nothing changes while the handle has no superview.
      /// </summary>
      private void UpdateTrackingArea()
      {
        NSView superview = this.Superview;
        if (superview == null)
        {
          return;
        }
        if (this.trackingArea != null)
        {
          this.RemoveTrackingArea(this.trackingArea);
          this.trackingArea.Dispose();
          this.trackingArea = null;
        }
        this.trackingArea = new NSTrackingArea(new CGRect((nfloat) 0.0, (nfloat) 0.0, this.Superview.Frame.Size.Width, this.Superview.Frame.Size.Height), NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.CursorUpdate | NSTrackingAreaOptions.ActiveAlways, this, null);
        this.AddTrackingArea(this.trackingArea);
      }
      /// <summary>
      /// Only the axis coordinate moves, and the other one stays 0. Example: for a vertical handle
      /// with height 400, where Map gives an offset of 100, y is 300. The casts truncate toward
      /// zero.
      /// </summary>
      public Point GetHandleOrigin()
      {
        int size = base.IsHorizontal ? this.viewportSize.Width : this.viewportSize.Height;
        double offset = ViewportSizeConverter.Map(1.0, (double) size, this.AxisRatio);
        double x = base.IsHorizontal ? offset : 0.0;
        double y = base.IsHorizontal ? 0.0 : size - offset;
        if (base.IsHorizontal)
        {
          x -= this.originOffset;
        }
        else
        {
          y -= this.originOffset;
        }
        return new Point((int) x, (int) y);
      }
      private NSTrackingArea trackingArea;
      /// <summary>
      /// The subscriptions handed to the view model are not released here.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          this.disposables.Dispose();
          if (this.trackingArea != null)
          {
            this.RemoveTrackingArea(this.trackingArea);
            this.trackingArea.Dispose();
          }
        }
        base.Dispose(disposing);
      }
   }
}
