/*
 * Pairs a new NSView with tab metadata (label and icon resource ids and a scrollbar flag) and an
 * optional view model. One constructor takes the ids explicitly. The other reads them from a
 * ValidatingTabViewModelBase. Callers add subscriptions through Disposables, and Dispose releases
 * all of them together.
 */
using System;
using AppKit;
using System.Reactive.Disposables;
using System.Collections.Generic;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace SerialDecodingViews
{
    public class TabContainerView : IDisposable
    {
        public ICollection<IDisposable> Disposables => _disposables;

        private string _tabIconResourceId;
        private string _tabLabelResourceId;
        private bool _hasScrollbar;
        private readonly NSView _nsView;
        private readonly CompositeDisposable _disposables;
        public TabHasScrollbarViewModelBase ViewModel;

        public TabContainerView(string tabLabelResourceId, string tabIconResourceId, TabHasScrollbarViewModelBase viewModel = null, bool hasScrollbar = false)
        {
            // With autoresizing masks off, this view gets no frame-based constraints, so it must
            // be placed with explicit layout constraints.
            _nsView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _disposables = new CompositeDisposable();
            
            LabelResourceId = tabLabelResourceId;
            ViewModel = viewModel;
            _tabIconResourceId = tabIconResourceId;
            HasScrollbar = hasScrollbar;
        }

        public TabContainerView(ValidatingTabViewModelBase viewModel, bool hasScrollbar = false)
        {
            _nsView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _disposables = new CompositeDisposable();
            
            ViewModel = viewModel;
            // A null view model throws here, because its properties are read directly.
            _tabIconResourceId = viewModel.TabIconResourceId;
            HasScrollbar = hasScrollbar;
            LabelResourceId = viewModel.TabLabelResourceId;
        }

        public string IconResourceId
        {
            // For a validating view model the icon id is read fresh on each access. Because
            // ViewModel is a public field, replacing it later changes which id is returned.
            get { return ViewModel is ValidatingTabViewModelBase ? (ViewModel as ValidatingTabViewModelBase).TabIconResourceId : _tabIconResourceId; }
        }

        public string LabelResourceId
        {
            get { return _tabLabelResourceId; }
            private set { _tabLabelResourceId = value; }
        }

        public bool HasScrollbar
        {
            get { return _hasScrollbar; }
            private set { _hasScrollbar = value; }
        }

        public NSView View => _nsView;

        public void Dispose()
        {
            // A CompositeDisposable disposes every item it holds. Items added after this call are
            // disposed immediately. The NSView itself is not disposed here.
            _disposables.Dispose();
        }
    }
}
