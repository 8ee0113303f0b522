/*
 * Hosts the view created for the view model's MeasurementMainGridViewModel inside a vertical stack
 * view that fills this view except for a 55-point left margin. Everything is built once in the
 * constructor, which then calls Invalidate on the view model. The created view and the stack view
 * are held in _compositeDisposable and released together on the first managed Dispose.
 */
using AppKit;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DockedPanel;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class MeasurementDockedPanelView : ThemedView
    {
        #region Private Fields
        CompositeDisposable _compositeDisposable = new CompositeDisposable();

        /// <summary>
        /// This is set after the first Dispose call, so later calls return early and the
        /// disposables and base disposal run only once.
        /// </summary>
        private bool disposedValue;
        private readonly MeasurementDockedPanelViewModel ViewModel;
        private NSView _mainView;
        private readonly IViewLocator _viewLocator;
        #endregion

        #region Constructor
        public MeasurementDockedPanelView(MeasurementDockedPanelViewModel viewModel)
        {
            ViewModel = viewModel;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            CreateView();
            ViewModel.Invalidate();
        }
        #endregion


        #region Function

        private void CreateView()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            var stackView = new ThemedStackView();

            // The view is looked up by the child view model's runtime type, and the as cast yields
            // null if the located view is not an NSView.
            _mainView = _viewLocator.CreateView(ViewModel.MeasurementMainGridViewModel.GetType(), ViewModel.MeasurementMainGridViewModel) as NSView;

            _compositeDisposable.Add(_mainView);

            stackView.Orientation = NSUserInterfaceLayoutOrientation.Vertical;

            AddSubview(stackView);
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
            stackView.AddArrangedSubview(_mainView);
            _compositeDisposable.Add(stackView);
            stackView.TopAnchor.ConstraintEqualToAnchor(TopAnchor).Active = true;
            // Only the left edge is inset, by 55 points; the top, right and bottom edges are flush
            // with this view.
            stackView.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor,55).Active = true;
            stackView.RightAnchor.ConstraintEqualToAnchor(RightAnchor).Active = true;
            stackView.BottomAnchor.ConstraintEqualToAnchor(BottomAnchor).Active = true;
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposedValue)
            {
                return;
            }
            if (disposing)
            {
                // Disposing the composite disposes both the stack view and the content view it
                // arranges.
                _compositeDisposable.Dispose();
            }
            disposedValue = true;
            base.Dispose(disposing);
        }

        #endregion
    }
}
