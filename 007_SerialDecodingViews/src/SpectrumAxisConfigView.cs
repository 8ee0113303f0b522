/*
 * Builds an AppKit panel that stacks five option editors for a spectrum axis configuration, each
 * obtained from a view locator for one child view model of the given view model. The constructor
 * stores the view model and then builds every subview at once. Each subview is added, tracked in a
 * composite disposable and placed with Auto Layout in one vertical chain: indented by the caption
 * width, pinned to the right edge, spaced 15 points apart and closed at the bottom. Disposing the
 * panel disposes the tracked subviews.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Spectrum;

namespace SerialDecodingViews
{
    internal sealed class SpectrumAxisConfigView : NSView
    {
        #region Private Vars

        /// <summary>
        /// Holds every subview created below so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Resolved once per instance, during field initialization before the constructor body
        /// runs; maps each option view model to the view that displays it.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Set only in the constructor and read by CreateAndRegisterViews to reach the five option
        /// view models.
        /// </summary>
        private SpectrumAxisConfigViewModel _viewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Subviews are built immediately, so viewModel and its five option properties must already
        /// be populated when it is passed in.
        /// </summary>
        public SpectrumAxisConfigView(SpectrumAxisConfigViewModel viewModel)
        {
            _viewModel = viewModel;
            // Must follow the assignment above, since CreateAndRegisterViews reads _viewModel.
            CreateAndRegisterViews();
        }

        #endregion        

        #region Private Methods

        /// <summary>
        /// Views are looked up by the runtime type of each option view model, so a derived instance
        /// gets the view registered for its own type. The creation order matters because each top
        /// constraint below refers to the view created before it.
        /// </summary>
        private void CreateAndRegisterViews()
        {
            // init view

            //y axis display mode option
            var view1 = _viewLocator.CreateView(_viewModel.SpectrumYAxisDisplayModeOptionVm.GetType(), _viewModel.SpectrumYAxisDisplayModeOptionVm) as NSView;
            // Turned off so the autoresizing mask does not generate constraints that would clash
            // with the explicit ones added below.
            view1.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view1);
            // Tracking the view here ties its disposal to this container's Dispose.
            _disposables.Add(view1);


            //y axis scale option
            var view2 = _viewLocator.CreateView(_viewModel.SpectrumYAxisScaleOptionVm.GetType(), _viewModel.SpectrumYAxisScaleOptionVm) as NSView;
            view2.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view2);
            _disposables.Add(view2);

            //y axis logarithmic unit option
            var view3 = _viewLocator.CreateView(_viewModel.SpectrumLogarithmicUnitOptionVm.GetType(), _viewModel.SpectrumLogarithmicUnitOptionVm) as NSView;
            view3.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view3);
            _disposables.Add(view3);

            //x axis scale option
            var view4 = _viewLocator.CreateView(_viewModel.SpectrumXAxisScaleOptionVm.GetType(), _viewModel.SpectrumXAxisScaleOptionVm) as NSView;
            view4.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view4);
            _disposables.Add(view4);

            //number of decades option
            var view5 = _viewLocator.CreateView(_viewModel.SpectrumNumberOfDecadesOptionVm.GetType(), _viewModel.SpectrumNumberOfDecadesOptionVm) as NSView;
            view5.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view5);
            // The fifth view is the only one pinned to this view's bottom, which closes the chain
            // so the container's height follows its content: leading inset + five view heights + 4
            // × 15. For example, with an inset of 10 and views 20 high, the height is 10 + 100 +
            // 60 = 170.
            _disposables.Add(view5);

            // add constraints: position of subviews
            AddConstraints(new []
            {
                // y axis display mode option
                NSLayoutConstraint.Create(view1, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(view1, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(view1, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),

                // y axis scale option
                NSLayoutConstraint.Create(view2, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(view2, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view1, NSLayoutAttribute.Bottom, 1f, 15f),
                NSLayoutConstraint.Create(view2, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),

                // y axis logarithmic unit option
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view2, NSLayoutAttribute.Bottom, 1f, 15f),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),

                // x axis scale option
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view3, NSLayoutAttribute.Bottom, 1f, 15f),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),

                // number of decades option
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view4, NSLayoutAttribute.Bottom, 1f, 15f),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
            });
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal; on the finalizer path (disposing false) the managed
            // subviews are left alone.
            if (disposing) {         
                _disposables.Dispose();
            }

            // Runs in both cases so the NSView base can do its own cleanup.
            base.Dispose(disposing);
        }

        #endregion
    }
}
