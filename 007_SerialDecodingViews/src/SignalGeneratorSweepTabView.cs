/*
 * Builds the sweep tab of the signal generator options as one vertical column of up to eight rows,
 * each a view created for a sweep-related child view model. The constructor keeps the view model
 * and calls Initialize. Initialize lays out a stack that fills this view and hands each child to a
 * helper. The helper looks up a matching view, stretches it to the stack's width and records it
 * for disposal. The stack and all row views share one CompositeDisposable that the Dispose
 * override empties.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel;

namespace SerialDecodingViews
{
    public class SignalGeneratorSweepTabView : NSView
    {
        private readonly SignalGeneratorSweepTabViewModel _viewModel;
        /// <summary>
        /// Looked up from the default container during field initialization, ahead of Initialize,
        /// which depends on it.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly CompositeDisposable _disposable = new CompositeDisposable();


        public SignalGeneratorSweepTabView(SignalGeneratorSweepTabViewModel viewModel)
        {
            _viewModel = viewModel;
            Initialize();
        }
    
        void Initialize()
        {
            // Turning off TranslatesAutoresizingMaskIntoConstraints leaves the explicit edge
            // constraints below as the only ones placing the stack.
            var stackView = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = 19,
                Distribution = NSStackViewDistribution.Fill
            };
            AddSubview(stackView);
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
            // The call order is the on-screen order: the first call becomes the top row, and each
            // later call appends a row below it.
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorSweepEnumViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorSweepTypeEnumViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorWhiteNoiseViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorWhiteNoiseAdvancedViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorSweepCyclesViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorDwellTimeViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorStartFreqAdvancedViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorStopFreqAdvancedViewModel);
            _disposable.Add(stackView);
        }

        private void CreateAndInserViewForChildViewModel(NSStackView stackView, ViewModelBase child)
        {
            // Returning early on a null child means no view is created or tracked for it.
            if (child is null) return;
            if (stackView is null) return;
            // The locator is given the child's runtime type rather than the declared
            // ViewModelBase, with the child as the single argument, so the view it picks matches
            // the concrete view model.
            var view = _viewLocator.CreateView(child.GetType(), new object[] { child }) as NSView;
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            stackView.AddArrangedSubview(view);
            stackView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Right, 1, 0),
            });
            // Tracked here so that the Dispose override releases it together with the stack.
            _disposable.Add(view);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
