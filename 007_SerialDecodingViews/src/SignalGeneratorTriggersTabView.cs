/*
 * Builds the external trigger tab of the signal generator options: a vertical stack filling this
 * view, holding up to four rows. The view locator creates each row from one of the tab view
 * model's trigger-related children. Initialize runs once from the constructor. The helper it calls
 * sizes each row to the stack's width and records it in the shared CompositeDisposable, which the
 * Dispose override empties together with the stack.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel;

namespace SerialDecodingViews
{
    public class SignalGeneratorTriggersTabView : NSView
    {
        /// <summary>
        /// Read only in Initialize, to get the child view models.
        /// </summary>
        private readonly SignalGeneratorTriggersTabViewModel _viewModel;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly CompositeDisposable _disposable = new CompositeDisposable();


        public SignalGeneratorTriggersTabView(SignalGeneratorTriggersTabViewModel viewModel)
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
            // Equal edges on all sides make the stack follow this view's bounds as it is resized.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
            // Rows appear top to bottom in this call order; a null child produces no row.
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorExtTriggerNoneViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorExtTriggerEnumViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorExtTriggerAdvancedViewModel);
            CreateAndInserViewForChildViewModel(stackView, _viewModel.SignalGeneratorExtTriggerThresholdAdvancedViewModel);
            _disposable.Add(stackView);
        }

        private void CreateAndInserViewForChildViewModel(NSStackView stackView, ViewModelBase child)
        {
            if (child is null) return;
            if (stackView is null) return;
            var view = _viewLocator.CreateView(child.GetType(), new object[] { child }) as NSView;
            // Without this, the view's autoresizing mask would add constraints of its own, which
            // could conflict with the arranged-subview and edge constraints.
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            stackView.AddArrangedSubview(view);
            // Pinning left and right stretches each row to the full stack width; vertical
            // placement is left to the stack.
            stackView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Right, 1, 0),
            });
            _disposable.Add(view);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the stack and every row view recorded in _disposable before the base
                // class releases this view.
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
