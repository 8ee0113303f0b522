/*
 * Builds a vertically scrolling viewports options panel on macOS. Eight child views are created
 * from the panel view model's sub-view-models through the view locator, stacked in a document view
 * inside a themed scroll view, and chained top to bottom with Auto Layout constraints. The serial
 * decoding toggle and the digital toggle can be hidden at run time: their visibility handlers add
 * or remove a zero-height collapse constraint and zero or restore the gap above, so the views
 * below move up or down. The constructor builds the layout before subscribing, because the
 * handlers use the stored views and constraints. Every child view and subscription goes into one
 * composite disposable that is released on dispose.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Linq;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.ViewModels.OptionsPanel;
    using Velbebex.Services.Themes;
    using Velbebex.MVVM.IoC;

    /// <summary>
    /// Panel view whose content is built in code rather than loaded from a layout file.
    /// </summary>
    public class ViewportsOptionsView : ThemedTextView
    {
        private readonly ViewportsOptionsPanelViewModel viewModel;
        private AppKit.NSView serialDecodingToggleView;
        /// <summary>
        /// Joins the serial decoding toggle's top to the channel toggle's bottom. Its Constant is
        /// TopInset while the toggle is shown and 0 while it is collapsed.
        /// </summary>
        private AppKit.NSLayoutConstraint serialDecodingTopConstraint;
        /// <summary>
        /// Sets the serial decoding toggle's bottom equal to its own top, which forces a height of
        /// zero. It is created up front but is active only while the toggle is hidden.
        /// </summary>
        private AppKit.NSLayoutConstraint serialDecodingCollapseConstraint;
        private AppKit.NSView digitalToggleView;
        /// <summary>
        /// Joins the digital toggle's top to the serial decoding toggle's bottom. It is adjusted
        /// the same way as the serial decoding top constraint.
        /// </summary>
        private AppKit.NSLayoutConstraint digitalToggleTopConstraint;
        /// <summary>
        /// Forces the digital toggle to zero height while that toggle is hidden.
        /// </summary>
        private AppKit.NSLayoutConstraint digitalToggleCollapseConstraint;
        /// <summary>
        /// Collects the child views and subscriptions so that a single Dispose releases all of
        /// them.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
        /// <summary>
        /// Resolved in the field initializer, which runs before the constructor body, so
        /// BuildLayout can already use it.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        public ViewportsOptionsView(ViewportsOptionsPanelViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Must run first: Subscribe's handlers read the toggle views and constraints that
            // BuildLayout stores in fields.
            this.BuildLayout();
            this.Subscribe();
            // Comes after Subscribe, so any change notification it raises reaches handlers that
            // are already attached.
            this.viewModel.Invalidate();
        }
        private void BuildLayout()
        {
            var addViewportView = this.viewLocator.CreateView(((this.viewModel.AddViewportViewModel)).GetType(), this.viewModel.AddViewportViewModel) as AppKit.NSView;
            this.disposables.Add(addViewportView);
            var layoutViewsView = this.viewLocator.CreateView(((this.viewModel.LayoutViewsViewModel)).GetType(), this.viewModel.LayoutViewsViewModel) as AppKit.NSView;
            this.disposables.Add(layoutViewsView);
            var manageGraphView = this.viewLocator.CreateView(((this.viewModel.ManageGraphViewModel)).GetType(), this.viewModel.ManageGraphViewModel) as AppKit.NSView;
            this.disposables.Add(manageGraphView);
            var viewportNameView = this.viewLocator.CreateView(((this.viewModel.ViewportNameViewModel)).GetType(), this.viewModel.ViewportNameViewModel) as AppKit.NSView;
            this.disposables.Add(viewportNameView);
            var channelToggleView = this.viewLocator.CreateView(((this.viewModel.ViewportChannelToggleViewModel)).GetType(), this.viewModel.ViewportChannelToggleViewModel) as AppKit.NSView;
            this.disposables.Add(channelToggleView);
            this.serialDecodingToggleView = this.viewLocator.CreateView(((this.viewModel.SerialDecodingToggleViewModel)).GetType(), this.viewModel.SerialDecodingToggleViewModel) as AppKit.NSView;
            // Kept in a field instead of being built inline with the other constraints, so the
            // visibility handler can change its Constant later.
            this.serialDecodingTopConstraint = AppKit.NSLayoutConstraint.Create(this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, channelToggleView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset);
            // Deliberately left out of the constraint array below. It is activated only when the
            // toggle is hidden.
            this.serialDecodingCollapseConstraint = AppKit.NSLayoutConstraint.Create(this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Top, 1, 0);
            this.disposables.Add(this.serialDecodingToggleView);
            this.digitalToggleView = this.viewLocator.CreateView(((this.viewModel.DigitalToggleViewModel)).GetType(), this.viewModel.DigitalToggleViewModel) as AppKit.NSView;
            this.digitalToggleTopConstraint = AppKit.NSLayoutConstraint.Create(this.digitalToggleView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset);
            this.digitalToggleCollapseConstraint = AppKit.NSLayoutConstraint.Create(this.digitalToggleView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, this.digitalToggleView, AppKit.NSLayoutAttribute.Top, 1, 0);
            this.disposables.Add(this.digitalToggleView);
            var axisLayoutView = this.viewLocator.CreateView(((this.viewModel.AxisLayoutViewModel)).GetType(), this.viewModel.AxisLayoutViewModel) as AppKit.NSView;
            this.disposables.Add(axisLayoutView);

            // Autoresizing translation is off so that only the constraints below set the document
            // view's size.
            var documentView = new ResizableView() { TranslatesAutoresizingMaskIntoConstraints = false };
            documentView.AddSubview(addViewportView);
            documentView.AddSubview(layoutViewsView);
            documentView.AddSubview(manageGraphView);
            documentView.AddSubview(viewportNameView);
            documentView.AddSubview(channelToggleView);
            documentView.AddSubview(this.serialDecodingToggleView);
            documentView.AddSubview(this.digitalToggleView);
            documentView.AddSubview(axisLayoutView);
            // Each child is inset on the left by CaptionWidth, reaches the right edge, and sits
            // TopInset below the previous child. The first child is placed TrailingInset below the
            // top. The last child is pinned to the bottom, so the document's height follows the
            // sum of the children and drives vertical scrolling.
            documentView.AddConstraints(new[]
            {
                AppKit.NSLayoutConstraint.Create(addViewportView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Top, 1, SpacingMetrics.TrailingInset),
                AppKit.NSLayoutConstraint.Create(addViewportView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(addViewportView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(layoutViewsView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, addViewportView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                AppKit.NSLayoutConstraint.Create(layoutViewsView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(layoutViewsView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(manageGraphView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, layoutViewsView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                AppKit.NSLayoutConstraint.Create(manageGraphView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(manageGraphView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(viewportNameView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, manageGraphView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                AppKit.NSLayoutConstraint.Create(viewportNameView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(viewportNameView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(channelToggleView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, viewportNameView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                AppKit.NSLayoutConstraint.Create(channelToggleView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(channelToggleView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                this.serialDecodingTopConstraint,
                AppKit.NSLayoutConstraint.Create(this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(this.serialDecodingToggleView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                this.digitalToggleTopConstraint,
                AppKit.NSLayoutConstraint.Create(this.digitalToggleView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(this.digitalToggleView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(axisLayoutView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, this.digitalToggleView, AppKit.NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                AppKit.NSLayoutConstraint.Create(axisLayoutView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                AppKit.NSLayoutConstraint.Create(axisLayoutView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(axisLayoutView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, documentView, AppKit.NSLayoutAttribute.Bottom, 1, 0)
            });

            // Only a vertical scroller is shown. The width constraint added below ties the
            // document's width to the scroll view, so horizontal scrolling is not needed.
            var scrollView = new ThemedScrollView()
            {
                Theme = (ThemeArgs)ConstantTable.a(85),
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = false,
                DocumentView = documentView
            };
            // The scroll view fills the content view on all four edges.
            base.ContentView.AddSubview(scrollView);
            // The final constraint makes the document view exactly as wide as the scroll view,
            // offset by a fixed constant.
            base.ContentView.AddConstraints(new[]
            {
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, base.ContentView, AppKit.NSLayoutAttribute.Top, 1, 0),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, base.ContentView, AppKit.NSLayoutAttribute.Left, 1, 0),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, base.ContentView, AppKit.NSLayoutAttribute.Right, 1, 0),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, base.ContentView, AppKit.NSLayoutAttribute.Bottom, 1, 0),
                AppKit.NSLayoutConstraint.Create(documentView, AppKit.NSLayoutAttribute.Width, AppKit.NSLayoutRelation.Equal, scrollView, AppKit.NSLayoutAttribute.Width, 1, (nfloat)ConstantTable.a(121))
            });
        }
        /// <summary>
        /// Each returned subscription is added to disposables, so it ends when the view is
        /// disposed.
        /// </summary>
        private void Subscribe()
        {
            // Binds TitleText to the localized string for the given key.
            this.disposables.Add(this.Localize(() => this.TitleText, "Viewports.Title"));
            // Sends changes of the view model's DecoderToggleIsVisible property to the collapse
            // handler below.
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.DecoderToggleIsVisible, this.OnDecoderToggleIsVisibleChanged));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.DigitalToggleIsVisible, this.OnDigitalToggleIsVisibleChanged));
        }
        /// <summary>
        /// Collapses or restores the serial decoding toggle. Example: when it is hidden, the
        /// channel toggle's bottom plus 0 gives the serial toggle's top, its bottom equals its top,
        /// and the digital toggle starts TopInset below that point. The gap from the channel toggle
        /// to the digital toggle is then one TopInset instead of two.
        /// </summary>
        private void OnDecoderToggleIsVisibleChanged(bool isVisible)
        {
            // Hides the view whenever isVisible is false and shows it otherwise.
            this.serialDecodingToggleView.Hidden = isVisible == false ? true : false;
            if (isVisible == false)
            {
                // The Contains check stops the collapse constraint from being added twice when the
                // toggle is hidden again. Repeated hides only set Hidden again.
                if (this.Constraints.Contains(this.serialDecodingCollapseConstraint) == false)
                {
                    this.AddConstraint(this.serialDecodingCollapseConstraint);
                    // Removes the gap above the hidden toggle. The toggle below keeps its own
                    // TopInset, so the spacing is not lost entirely.
                    this.serialDecodingTopConstraint.Constant = 0;
                }
            }
            else if (this.Constraints.Contains(this.serialDecodingCollapseConstraint))
            {
                // Runs only if the toggle was collapsed before. Showing a toggle that was never
                // hidden leaves its original TopInset unchanged.
                this.RemoveConstraint(this.serialDecodingCollapseConstraint);
                this.serialDecodingTopConstraint.Constant = SpacingMetrics.TopInset;
            }
            // Asks for a constraint pass and a new intrinsic size, so the scroll content height
            // reflects the toggle's new height.
            this.UpdateConstraints();
            this.InvalidateIntrinsicContentSize();
        }
        /// <summary>
        /// Does the same for the digital toggle. If both toggles are hidden, both collapse to zero
        /// height with no gap above them, and the axis layout view sits one TopInset below the
        /// channel toggle.
        /// </summary>
        private void OnDigitalToggleIsVisibleChanged(bool isVisible)
        {
            // Hides the digital toggle whenever isVisible is false and shows it otherwise.
            this.digitalToggleView.Hidden = isVisible == false ? true : false;
            if (isVisible == false)
            {
                // Adds the collapse constraint only once, however many times the toggle is hidden.
                if (this.Constraints.Contains(this.digitalToggleCollapseConstraint) == false)
                {
                    this.AddConstraint(this.digitalToggleCollapseConstraint);
                    this.digitalToggleTopConstraint.Constant = 0;
                }
            }
            else if (this.Constraints.Contains(this.digitalToggleCollapseConstraint))
            {
                // Restores the digital toggle's height and its TopInset gap, but only if it was
                // collapsed before.
                this.RemoveConstraint(this.digitalToggleCollapseConstraint);
                this.digitalToggleTopConstraint.Constant = SpacingMetrics.TopInset;
            }
            this.UpdateConstraints();
            this.InvalidateIntrinsicContentSize();
        }
        /// <summary>
        /// On an explicit dispose, the subscriptions and the child views held in disposables are
        /// released before the base class cleans up. When disposing is false, the managed objects
        /// are not touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
