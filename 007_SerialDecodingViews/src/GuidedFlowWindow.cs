/*
 * Builds a wizard-like window whose body shows one child view per tab of the view model and whose
 * footer carries back, next, finish and cancel buttons. The constructor lays out the views first
 * and binds them second, because binding reads the buttons that layout creates. Tab views come
 * from the view locator, keyed by each tab view model's runtime type, and are wrapped in tab
 * containers. Changes to the selected index and last-tab flag flow from the view model into the
 * window, while button presses flow back as commands. Bindings and located child views go into the
 * shared disposable set, which the window disposes along with itself.
 */
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public partial class GuidedFlowWindow : NSWindow
    {
        /// <summary>
        /// Supplies the tab list, the selected index, the last-tab flag and the four commands the
        /// footer buttons run.
        /// </summary>
        private readonly TabbedLightboxViewModel _viewModel;
        /// <summary>
        /// Comes from the caller but is disposed in Dispose below, so the window ends up owning it
        /// and the caller should not use it after the window is disposed.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        private readonly ISynchronizer _synchronizer;
        private readonly IViewLocator _viewLocator;
        /// <summary>
        /// Holds one item per tab, added in the order of the view model's list, so an item's
        /// position matches the tab index that OnIndexChanged activates.
        /// </summary>
        private ThemedItemView _control;
        private ThemedView _footer;
        private ThemedButton3 _backButton;
        private ThemedButton3 _nextButton;
        private ThemedButton3 _finishButton;
        private ThemedButton3 _dismissButton;
        
        private const NSWindowStyle LightboxStyle = NSWindowStyle.Titled | NSWindowStyle.Closable |
                                                    NSWindowStyle.DocModal;

        /// <summary>
        /// MakeFirstResponder(this) moves first responder status to the window itself, so a control
        /// holding focus gives it up when the user clicks elsewhere in the window.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            BecomeFirstResponder();
            MakeFirstResponder(this);
            base.MouseUp(theEvent);
        }

        public GuidedFlowWindow(TabbedLightboxViewModel viewModel, CompositeDisposable disposables, ISynchronizer synchronizer, 
                                IViewLocator viewLocator)
        {
            _viewModel = viewModel;
            _disposables = disposables;
            _synchronizer = synchronizer;
            _viewLocator = viewLocator;
            
            // Must run before BindView, which binds commands and text to the button fields that
            // are still null until this call creates them.
            InstantiateView();
            BindView();
        }
        
        private void InstantiateView()
        {
            _control = new ThemedItemView(true, true)
                       {
                           TranslatesAutoresizingMaskIntoConstraints = false
                       };

            // Each tab gets equal weight, and its container is built by CreateChildView even when
            // no view is found for it.
            foreach (ValidatingTabViewModelBase tab in _viewModel.ViewModels)
            {
                TabContainerView tabContent = CreateChildView(tab);
                _control.AddItem(tabContent, 1f);
            }

            ContentView.AddSubview(_control);

            _footer = ControlFactory.MakeControl<ThemedView>(_disposables, null, 22, false);
            ContentView.AddSubview(_footer);
            _footer.BackgroundTheme = ThemeArgs.Footer;

            // With the content height fixed at 822 below, the body gets 822 - 75 = 747 points, and
            // each button gets 75 - 10 - 10 = 55 points of height.
            int footerHeight = 75;

            _backButton = ControlFactory.MakeButton(_disposables, _footer, 22, false);
            _nextButton = ControlFactory.MakeButton(_disposables, _footer, 22, false);
            _finishButton = ControlFactory.MakeButton(_disposables, _footer, 22, false);
            _dismissButton = ControlFactory.MakeButton(_disposables, _footer, 22, false);

            // Next and finish are pinned to the same right-edge slot and overlap, so OnTabChanged
            // keeps only one visible; back sits 10 points left of that slot and dismiss sits at
            // the footer's left edge.
            _footer.AddConstraints(
                new[]
                {
                    NSLayoutConstraint.Create(_finishButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Top, 1, 10),
                    NSLayoutConstraint.Create(_finishButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),
                    NSLayoutConstraint.Create(_finishButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Right, 1, -10),
                    NSLayoutConstraint.Create(_finishButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Bottom, 1, -10),
                    NSLayoutConstraint.Create(_backButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Top, 1, 10),
                    NSLayoutConstraint.Create(_backButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),
                    NSLayoutConstraint.Create(_backButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _finishButton, NSLayoutAttribute.Left, 1, -10),
                    NSLayoutConstraint.Create(_backButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Bottom, 1, -10),
                    NSLayoutConstraint.Create(_nextButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Top, 1, 10),
                    NSLayoutConstraint.Create(_nextButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),
                    NSLayoutConstraint.Create(_nextButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Right, 1, -10),
                    NSLayoutConstraint.Create(_nextButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Bottom, 1, -10),
                    NSLayoutConstraint.Create(_dismissButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Top, 1, 10),
                    NSLayoutConstraint.Create(_dismissButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing),
                    NSLayoutConstraint.Create(_dismissButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Left, 1, 10),
                    NSLayoutConstraint.Create(_dismissButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Bottom, 1, -10)
                });

            // The content height is fixed at 822, and the body and footer split it vertically with
            // no gap.
            ContentView.AddConstraints(
                new[]
                {
                    NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 822),
                    NSLayoutConstraint.Create(_control, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_control, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_control, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(_control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _footer, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_footer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, footerHeight),
                    NSLayoutConstraint.Create(_footer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_footer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(_footer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
                });
        }

        private void BindView()
        {
            // The visibility of next and finish follows IsLastTab, and the displayed tab follows
            // SelectedTabIndex.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsLastTab, OnTabChanged));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.SelectedTabIndex, OnIndexChanged));
            _disposables.Add(_dismissButton.BindCommand(_viewModel.CancelCommand));
            _disposables.Add(_finishButton.BindCommand(_viewModel.FinishCommand));
            _disposables.Add(_backButton.BindCommand(_viewModel.BackCommand));
            _disposables.Add(_nextButton.BindCommand(_viewModel.NextCommand));
            // The button titles come from localization keys rather than fixed text.
            _disposables.Add(_nextButton.Localize("CommonTerms.Next"));
            _disposables.Add(_backButton.Localize("CommonTerms.Back"));
            _disposables.Add(_finishButton.Localize("CommonTerms.Finish"));
            _disposables.Add(_dismissButton.Localize("CommonTerms.Cancel"));
        }

        /// <summary>
        /// For example, true hides next and shows finish in the shared slot, while false does the
        /// reverse.
        /// </summary>
        private void OnTabChanged(bool toolIsLastTab)
        {
            _nextButton.Hidden = toolIsLastTab;
            _finishButton.Hidden = !toolIsLastTab;
        }

        private void OnIndexChanged(int toolRequestedTabChange)
        {
            // The index is sent to the main thread through the synchronizer before the body
            // switches items, since AppKit views are meant to be changed only on the main thread.
            _synchronizer.InvokeOnMainThread(() => _control.ActivateItemAt(toolRequestedTabChange));
        }
        
        private TabContainerView CreateChildView(ValidatingTabViewModelBase viewModel)
        {
            var viewContainer = new TabContainerView(viewModel, true);
            // The locator is asked for a view matching the tab's runtime type, with the view model
            // as argument; the as cast gives null when the result is not an NSView.
            var newView = _viewLocator.CreateView(viewModel.GetType(), new object[] { viewModel }) as NSView;
            
            // Without a located view, the tab still gets an empty container so the item positions
            // stay aligned with the tab indices, but that container is not added to the
            // disposables.
            if (newView == null)
            {
                return viewContainer;
            }

            // Autoresizing masks are turned off so the four edge constraints below alone size the
            // view to fill its container.
            newView.TranslatesAutoresizingMaskIntoConstraints = false;
            viewContainer.View.AddSubview(newView);
            viewContainer.View.AddConstraints(
                new[]
                {
                    NSLayoutConstraint.Create(newView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewContainer.View, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(newView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer.View, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(newView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer.View, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(newView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, viewContainer.View, NSLayoutAttribute.Bottom, 1, 0)
                });
            
            // Only containers that received a located view, and those views, are tied to the
            // window's lifetime here.
            _disposables.Add(viewContainer);
            _disposables.Add(newView);

            return viewContainer;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the shared set releases the bindings and child views; this runs only
                // on an explicit dispose, not when finalization calls Dispose(false).
                _disposables.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
