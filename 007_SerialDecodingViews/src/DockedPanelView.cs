/*
 * Shows one content view for the view model's current option inside a panel whose width follows
 * that content. The constructor builds the width constraint, subscribes to CurrentOption changes
 * and then calls Invalidate on the view model. Each change tears down the previous content view
 * before the view locator creates and pins a new one. Dispose releases the content view and the
 * subscription.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.DockedPanel;
using Foundation;

namespace SerialDecodingViews
{
    public class DockedPanelView : NSView
    {
        #region Private Properties
        private readonly ISynchronizer _synchronizer;
        readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private readonly DockedPanelViewModel ViewModel;

        private NSLayoutConstraint _leftConstraint;
        private NSView _view;
        private readonly IViewLocator _viewLocator;
        private readonly MainWindow2 _mainWindow;
        #endregion

        #region Constructors
        /// <summary>
        /// CreateView must run before CreateAccess, because the change handler writes
        /// _leftConstraint.Constant and would fail if the constraint did not exist yet.
        /// </summary>
        public DockedPanelView(DockedPanelViewModel viewModel)
        {
            ViewModel = viewModel;
            _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            CreateView();
            CreateAccess();
            _mainWindow = _viewLocator.MainView as MainWindow2;
            ViewModel.Invalidate();
        }
        #endregion

        #region  Function
        private void CreateView()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            // The width constraint is kept so its constant can change: 129 while a content view is
            // shown, 0 otherwise.
            _leftConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0);
            // The constraint starts at 0, so the panel takes no width until an option with a view
            // arrives.
            AddConstraints(new[] { _leftConstraint });
        }

        private void CreateAccess()
        {
            // The handle returned by AttachMethodUp is kept in _compositeDisposable so that
            // Dispose releases it.
            _compositeDisposable.Add(ViewModel.AttachMethodUp(() => ViewModel.CurrentOption, CurrentOptionChanged));
        }
        private void CurrentOptionChanged(ViewModelBase viewModelBase)
        {
            // The old content view is removed and disposed first, so at most one content view is a
            // subview, even when the new option yields nothing.
            if (_view != null)
            {
                _view.RemoveFromSuperview();
                _view.Dispose();
                _view = null;
            }
            if (viewModelBase != null)
            {
                Type type = viewModelBase.GetType();
                NSView newView;
                // An option with no registered view, or whose created view is not an NSView,
                // leaves the panel empty with a zero width.
                if (_viewLocator.IsRegistered(type))
                {
                    newView = (_viewLocator.CreateView(type, viewModelBase) as NSView);
                    if (newView != null)
                    {
                        // For example, switching from an option with no view to one with a
                        // registered NSView moves the width from 0 to 129 before the view is added
                        // and pinned to all edges.
                        _leftConstraint.Constant = 129f;
                        _view = newView;
                        AddSubview(_view);
                        ViewLayoutHelpers.PinToEdges(_view, this);
                        return;
                    }
                }
                _leftConstraint.Constant = 0f;
                return;
            }
            // A null option clears the content and resets the width to 0.
            _leftConstraint.Constant = 0f;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This is the same teardown as in CurrentOptionChanged, run only for managed
                // disposal, followed by releasing the subscription handle.
                if (_view != null)
                {
                    _view.RemoveFromSuperview();
                    _view.Dispose();
                    _view = null;
                }
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
