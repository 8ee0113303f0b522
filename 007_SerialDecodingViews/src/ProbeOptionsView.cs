/*
 * Stacks two panels made by the view locator from the options view model's nested view models: the
 * software filter choice on top and the low cut-off frequency setting below. Each child is
 * created, added as a subview and handed to one CompositeDisposable, then positioned by
 * constraints. Dispose releases the children together with this view.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;

namespace SerialDecodingViews
{
    /// <summary>
    /// The options step of the probe editor: the software filter choice above the low cut-off
    /// setting, each built through the view locator from its nested view model.
    /// </summary>
    public class ProbeOptionsView : ResizableView
    {
        readonly ProbeOptionsViewModel _viewModel;
        readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// Marks this as the constructor the IoC container uses.
        /// </summary>
        [IoCConstructor]
        public ProbeOptionsView(ProbeOptionsViewModel vm)
        {
            _viewModel = vm;
            TranslatesAutoresizingMaskIntoConstraints = false;

            var filterView = CreateChild(_viewModel.SoftwareFilterSelectionOptionViewModel);
            var lowCutoffView = CreateChild(_viewModel.ProbeOptionsLowCutoffFrequencyViewModel);

            // Both panels sit 9 points in from each side, with a 10-point gap above each. The
            // bottom is only an upper bound, so the view can be taller than its panels.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 10),
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(filterView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -9),
                NSLayoutConstraint.Create(lowCutoffView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, filterView, NSLayoutAttribute.Bottom, 1.0f, 10),
                NSLayoutConstraint.Create(lowCutoffView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(lowCutoffView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, -9),
                NSLayoutConstraint.Create(lowCutoffView, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Bottom, 1.0f, 0),
            });

            // Invalidated only after both panels exist, so the children are present when it runs.
            _viewModel.Invalidate();
        }

        NSView CreateChild(object childViewModel)
        {
            // The locator chooses the view by the child's runtime type. A result that is not an
            // NSView becomes null, and the next line throws.
            var view = _viewLocator.CreateView(childViewModel.GetType(), childViewModel) as NSView;
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(view);
            // The hosted panels are disposed together with this view.
            _disposable.Add(view);
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            // The hosted panels are released only on an explicit dispose.
            if (disposing) _disposable.Dispose();
            base.Dispose(disposing);
        }
    }
}
