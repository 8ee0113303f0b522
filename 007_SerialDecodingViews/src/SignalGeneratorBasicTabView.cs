/*
 * Builds the basic signal generator tab as a vertical stack of sub-views, one for each child view
 * model of the tab's view model. The constructor stores the view model and runs Initialize.
 * Initialize pins a stack view to all four edges of this view. It then asks the resolved view
 * locator for a view for each non-null child, in a fixed order that is the top-to-bottom order on
 * screen. Every created view, and the stack itself, goes into one CompositeDisposable, so
 * disposing this view disposes them together.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel;

namespace SerialDecodingViews
{
    public class SignalGeneratorBasicTabView : NSView
    {
        private readonly SignalGeneratorBasicTabViewModel _viewModel;
        /// <summary>
        /// Resolved when the field initializer runs, which is before the constructor body, so an
        /// IViewLocator must already be registered with the container when this view is created.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly CompositeDisposable _disposable = new CompositeDisposable();


        public SignalGeneratorBasicTabView(SignalGeneratorBasicTabViewModel viewModel)
        {
            _viewModel = viewModel;
            Initialize();
        }
    
        void Initialize()
        {
            var stackView = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = 19,
                Distribution = NSStackViewDistribution.Fill
            };
            AddSubview(stackView);
            // Pinning all four edges with multiplier 1 and constant 0 makes the stack exactly fill
            // this view, so the stack resizes with it.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
            // The helper skips a null child, so that row is simply absent and the rows below it
            // move up one slot.
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorEnabledViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorEnumsViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorFrequencyViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorAmplitudeViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorDcOffsetViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorFrequencyUnitEnumViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorStopEnumViewModel);
            _disposable.Add(stackView);
        }

        private void CreateAndInserViewForChildViewModel(NSStackView stackView, ViewModelBase child)
        {
            if (child is null) return;
            if (stackView is null) return;
            var view = _viewLocator.CreateView(child.GetType(), new object[] { child }) as NSView;
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            stackView.AddArrangedSubview(view);
            // Only left and right are pinned; the row's height comes from the child view itself
            // and the stack's 19-point spacing.
            stackView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Right, 1, 0),
            });
            _disposable.Add(view);
        }

        protected override void Dispose(bool disposing)
        {
            // The child views are released only on explicit disposal; on the finalizer path the
            // managed children are left alone.
            if (disposing)
            {
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
