/*
 * Builds a tabbed options panel with timebase, sampling and spectrum-axis tabs, each hosting a
 * child view that the view locator creates from one of the panel view model's sub-view-models. The
 * constructor runs three steps in a fixed order: it creates the tabs, then attaches the bindings,
 * then calls Invalidate on the view model. The bindings push label and icon changes into the tab
 * view. They also refresh the title when the culture or the panel's resource id changes, and show
 * or hide the spectrum-axis tab by scope mode. Tabs, child views, subscriptions and the
 * tab-activation detach step are gathered in one CompositeDisposable, which Dispose(true)
 * releases.
 */
using System;
using AppKit;
using Foundation;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using System.Reactive.Disposables;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Base;
using System.Globalization;

namespace SerialDecodingViews
{
    public class TimebaseOptionsPanelView : ThemedTextView
    {
        /// <summary>
        /// Supplies the sub-view-models for each tab, the tab and panel resource ids, the
        /// scope-mode flag and the TabSelected command.
        /// </summary>
        private readonly TimebaseOptionsPanelViewModel _viewModel;

        /// <summary>
        /// Holds the tabs in the order they are added: timebase, sampling, spectrum axis. Index 0
        /// is therefore the timebase tab.
        /// </summary>
        private ThemedItemView _tabView;

        private TabContainerView _samplingTab;

        private TabContainerView _timebaseTab;

        private TabContainerView _spectrumAxisTab;

        /// <summary>
        /// Every tab, child view, binding and the detach action end up here, so that one Dispose
        /// call tears all of them down.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// Field initializers run before the constructor body, so the locator and the localizer are
        /// already resolved when CreateTabs uses them.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        public TimebaseOptionsPanelView(TimebaseOptionsPanelViewModel viewModel)
        {
            _viewModel = viewModel;
            // The binding handlers dereference _tabView and the tab fields, so the tabs must exist
            // before any binding is attached.
            CreateTabs();
            AttachBindings();
            // Runs only after the tabs and bindings are in place.
            _viewModel.Invalidate();
        }

        private void CreateTabs()
        {
            _timebaseTab = CreateTimebaseTab();
            _samplingTab = CreateSamplingTab();
            _spectrumAxisTab = CreateSpectrumAxisTab();
            // The tabs are registered for disposal here, so disposing the panel also disposes
            // them.
            _disposable.Add(_timebaseTab);
            _disposable.Add(_samplingTab);
            _disposable.Add(_spectrumAxisTab);
            // Turning off autoresizing-mask translation lets the four edge constraints below set
            // the frame.
            _tabView = new ThemedItemView(false, true) { TranslatesAutoresizingMaskIntoConstraints = false };
            _tabView.AddItem(_timebaseTab, ValueSource.c(56));
            _tabView.AddItem(_samplingTab, ValueSource.c(56));
            _tabView.AddItem(_spectrumAxisTab, ValueSource.c(56));
            base.ContentView.AddSubview(_tabView);
            // Pins all four edges of the tab view to ContentView with zero offset, so it fills the
            // content area.
            base.ContentView.AddConstraints(new NSLayoutConstraint[4]
            {
                NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(_tabView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Bottom, 1f, 0f)
            });
            _tabView.ItemActivated += OnTabActivated;
            // Registers the unsubscribe as a disposable, so the ItemActivated handler is removed
            // when the panel is disposed.
            _disposable.Add(Disposable.Create(DetachTabView));
        }

        private void AttachBindings()
        {
            // Each AttachMethodUp links a view-model property to a handler. The returned
            // disposable is kept so the link ends on Dispose.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.TimebaseTabLabelResourceId, OnTimebaseTabLabelChanged));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.TimebaseTabIconResourceId, OnTimebaseTabIconChanged));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SamplingTabTitleResourceId, OnSamplingTabTitleChanged));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SamplingTabIconResourceId, OnSamplingTabIconChanged));
            // A culture change only re-runs the title lookup. The tab labels are refreshed only
            // through their own bindings.
            _disposable.Add(_localizer.CultureChanged.Subscribe(OnCultureChanged));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.OptionPanelResourceId, OnOptionPanelResourceIdChanged));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsInScopeMode, OnIsInScopeModeChanged));
        }

        private void OnIsInScopeModeChanged(bool isInScopeMode)
        {
            if (isInScopeMode)
            {
                // If the spectrum-axis tab is currently selected, selection moves to index 0, the
                // timebase tab, before the spectrum-axis tab is unhidden.
                if (_tabView.SelectedItem == _spectrumAxisTab)
                    _tabView.ActivateItemAt(0);
                _tabView.SetItemHidden(_spectrumAxisTab, false);
            }
            else
                _tabView.SetItemHidden(_spectrumAxisTab, true);
        }

        /// <summary>
        /// Both OnCultureChanged and OnOptionPanelResourceIdChanged call this method, so the title
        /// is always re-read from the current resource id.
        /// </summary>
        private void UpdateTitle()
        {
            string text = _localizer.GetString(_viewModel.OptionPanelResourceId);
            base.TitleText = text;
        }

        private TabContainerView CreateTimebaseTab()
        {
            // Starts with fixed label and icon resource ids. OnTimebaseTabLabelChanged and
            // OnTimebaseTabIconChanged can replace them later.
            TabContainerView tab = new TabContainerView("Toolbars.TimebaseLabel", "IconsImages.TabIcons_TimebaseTimebase_alpha_152x72", null, false);
            // The view is chosen by the runtime type of the sub-view-model and receives it as its
            // one argument. If the result is not an NSView, the cast gives null and the tab stays
            // empty.
            NSView nSView = _viewLocator.CreateView(_viewModel.TimebaseCollectionConfigVM.GetType(), new object[] { _viewModel.TimebaseCollectionConfigVM }) as NSView;
            if (nSView != null)
            {
                nSView.TranslatesAutoresizingMaskIntoConstraints = false;
                tab.View.AddSubview(nSView);
                // The top edge is offset by SpacingMetrics.TrailingInset; the other edges sit
                // flush with the tab.
                tab.View.AddConstraints(new NSLayoutConstraint[4]
                {
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Top, 1f, SpacingMetrics.TrailingInset),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Bottom, 1f, 0f)
                });
                _disposable.Add(nSView);
            }
            return tab;
        }

        private TabContainerView CreateSamplingTab()
        {
            // Unlike the timebase tab, the title and icon come from the view model at construction
            // time.
            TabContainerView tab = new TabContainerView(_viewModel.SamplingTabTitleResourceId, _viewModel.SamplingTabIconResourceId, null, false);
            NSView nSView = _viewLocator.CreateView(_viewModel.TimebaseSampleConfigVM.GetType(), new object[] { _viewModel.TimebaseSampleConfigVM }) as NSView;
            if (nSView != null)
            {
                nSView.TranslatesAutoresizingMaskIntoConstraints = false;
                tab.View.AddSubview(nSView);
                // Here all four edges, the top included, have zero offset.
                tab.View.AddConstraints(new NSLayoutConstraint[4]
                {
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Bottom, 1f, 0f)
                });
            }
            return tab;
        }

        private TabContainerView CreateSpectrumAxisTab()
        {
            TabContainerView result;
            // The child view is created and prepared before its tab exists, and is then added to
            // the tab.
            NSView nSView = _viewLocator.CreateView(_viewModel.SpectrumAxisConfigVM.GetType(), new object[] { _viewModel.SpectrumAxisConfigVM }) as NSView;
            nSView.TranslatesAutoresizingMaskIntoConstraints = false;
            _disposable.Add(nSView);
            result = new TabContainerView("Spectrum.Axis", "IconsImages.TabIcons_SpectrumAxis_alpha_152x72", null, false);
            result.View.AddSubview(nSView);
            // Uses the same top inset as the timebase tab.
            result.View.AddConstraints(new NSLayoutConstraint[4]
            {
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Top, 1f, SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Bottom, 1f, 0f)
            });
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // The disposables are released only on the explicit-dispose path, not from a
            // finalizer.
            if (disposing)
            {
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps the activated tab to a name for the TabSelected command. The spectrum-axis tab maps
        /// to no name, so activating it executes nothing.
        /// </summary>
        private void OnTabActivated(TabContainerView tab)
        {
            string tabName = null;
            if (object.Equals((object)tab, (object)_timebaseTab))
            {
                tabName = "TimebaseCollectionConfigOptionPanel";
            }
            else if (object.Equals((object)tab, (object)_samplingTab))
            {
                tabName = "TimebaseSampleConfig";
            }
            if (tabName != null)
            {
                ((TabbedOptionsPanelViewModelBase)_viewModel).TabSelected.Execute((object)tabName);
            }
        }

        private void DetachTabView()
        {
            _tabView.ItemActivated -= OnTabActivated;
        }

        private void OnTimebaseTabLabelChanged(string label)
        {
            _tabView.SetItemTitle(_timebaseTab, label);
        }

        private void OnTimebaseTabIconChanged(string iconResourceId)
        {
            // The icon resource id is passed to SetItemCaption, not to SetItemTitle.
            _tabView.SetItemCaption(_timebaseTab, iconResourceId);
        }

        private void OnSamplingTabTitleChanged(string titleResourceId)
        {
            _tabView.SetItemTitle(_samplingTab, titleResourceId);
        }

        private void OnSamplingTabIconChanged(string iconResourceId)
        {
            // Same pattern as the timebase icon: the icon id goes to SetItemCaption.
            _tabView.SetItemCaption(_samplingTab, iconResourceId);
        }

        /// <summary>
        /// The culture argument is not read. The title is fetched again through the localizer.
        /// </summary>
        private void OnCultureChanged(CultureInfo obj)
        {
            UpdateTitle();
        }

        private void OnOptionPanelResourceIdChanged(string resourceId)
        {
            UpdateTitle();
        }
    }
}
