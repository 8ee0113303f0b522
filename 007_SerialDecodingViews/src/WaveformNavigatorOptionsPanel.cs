/*
 * Builds a waveform navigator options panel holding three child views: thumbnail size, maximum
 * buffers and capture-time visibility. Each view comes from the view locator, keyed by the runtime
 * type of its sub-view-model. The views are placed with explicit constraints inside a
 * ResizableView, which is then wrapped in a scroll view that fills the content view. On screen
 * they are ordered thumbnail size, time stamps, then max buffers, which differs from the order
 * they are created in. The vertical scroller stays visible, because AutohidesScrollers is false.
 * The constructor order and the disposal work as in the rulers panel: setup, localization, then
 * Invalidate, with every view and the title binding released together.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
    public class WaveformNavigatorOptionsPanel : ThemedTextView
    {
        private readonly WaveformNavigatorOptionsPanelViewModel _viewModel;
        private readonly IViewLocator _viewLocator   = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Owns every child view, the scroll view and the title binding, and is released in
        /// Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private NSView _thumbnailSizeView;
        private NSView _maxBuffersView;
        private NSView _timeStampsVisibleView;

        /// <summary>
        /// _viewModel must be set before SetupViews reads its sub-view-models, and Invalidate runs
        /// only once the views are built.
        /// </summary>
        public WaveformNavigatorOptionsPanel(WaveformNavigatorOptionsPanelViewModel viewModel)
        {
            _viewModel = viewModel;
            SetupViews();
            Localize();
            _viewModel.Invalidate();
        }

        private void Localize()
        {
            // The title binding is kept in _disposables so that it ends when the panel is
            // disposed.
            _disposables.Add(this.Localize(() => TitleText, "Toolbars.WaveformNavigator.Label"));
        }

        private void SetupViews()
        {
            // Vertical gap placed between each pair of stacked option views.
            var padding = ConstantTable.a(19);

            // Create the option views
            _thumbnailSizeView = _viewLocator.CreateView(_viewModel.ThumbnailSizeViewModel.GetType(), _viewModel.ThumbnailSizeViewModel) as NSView;
            // Autoresizing masks are off so that only the constraints added below position this
            // view, and the same holds for the other two views.
            _thumbnailSizeView.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposables.Add(_thumbnailSizeView);

            _maxBuffersView    = _viewLocator.CreateView(_viewModel.MaxBuffersViewModel.GetType(), _viewModel.MaxBuffersViewModel) as NSView;
            _maxBuffersView.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposables.Add(_maxBuffersView);

            _timeStampsVisibleView = _viewLocator.CreateView(_viewModel.CaptureTimeVisibilityOptionViewModel.GetType(), _viewModel.CaptureTimeVisibilityOptionViewModel) as NSView;
            _timeStampsVisibleView.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposables.Add(_timeStampsVisibleView);

            //Create an inner view to hold the option views.
            var innerView = new ResizableView { TranslatesAutoresizingMaskIntoConstraints = false };
            _disposables.Add(innerView);

            // The subviews must share innerView as their ancestor before constraints can relate
            // them to it.
            innerView.AddSubview(_thumbnailSizeView);
            innerView.AddSubview(_maxBuffersView);
            innerView.AddSubview(_timeStampsVisibleView);

            // Each view is inset 9 points from the left, and the first sits 10 points from the
            // top. The time stamps view's right edge is kept at most two thirds of innerView's
            // right, so with a width of 300 it ends at or before 200. Pinning the max buffers
            // view's bottom gives innerView its height.
            innerView.AddConstraints (new [] {
                    NSLayoutConstraint.Create(_thumbnailSizeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Top, 1.0f, 10f),
                    NSLayoutConstraint.Create(_thumbnailSizeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Left, 1.0f, 9f),
                    NSLayoutConstraint.Create(_thumbnailSizeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Right, 1.0f, 0f),
                    NSLayoutConstraint.Create(_timeStampsVisibleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _thumbnailSizeView, NSLayoutAttribute.Bottom, 1.0f, padding),
                    NSLayoutConstraint.Create(_timeStampsVisibleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Left, 1.0f, 9f),
                    NSLayoutConstraint.Create(_timeStampsVisibleView, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, innerView, NSLayoutAttribute.Right, 2f / 3f, 0f),
                    NSLayoutConstraint.Create(_maxBuffersView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _timeStampsVisibleView, NSLayoutAttribute.Bottom, 1.0f, padding),
                    NSLayoutConstraint.Create(_maxBuffersView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Left, 1.0f, 9f),
                    NSLayoutConstraint.Create(_maxBuffersView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Right, 1.0f, 0f),
                    NSLayoutConstraint.Create(_maxBuffersView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, innerView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                });

            //Create a scroll view that contains the option views.
            var scrollView = new ThemedScrollView { Theme = ThemeArgs.Default.ScrollViewContentThemeArgs, TranslatesAutoresizingMaskIntoConstraints = false, HasVerticalScroller = true, HasHorizontalScroller = false, AutohidesScrollers = false, DocumentView = innerView };
            // The scroll view is disposed with the rest of the panel's views.
            _disposables.Add(scrollView);

            ContentView.AddSubview(scrollView);
            // The scroll view fills ContentView, and innerView is 29 points narrower, so a scroll
            // view 329 wide gives an inner width of 300.
            ContentView.AddConstraints (new [] { 
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1.0f, 0f),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                    NSLayoutConstraint.Create(innerView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Width, 1.0f, -29f),
                });
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Child views are released only when disposing is true, and base.Dispose is always
            // called afterwards.
            if (disposing)
                _disposables.Dispose();

            base.Dispose(disposing);
        }
    }
}
