/*
 * Builds a channel options panel as a themed text view holding four tabs (vertical, probes, DSP
 * and display). Each tab hosts a view that the view locator creates for one child view model of
 * the panel's view model. The constructor builds the tabs first, then binds the title and value
 * text, and only then calls Invalidate on the view model. Activating a tab runs the view model's
 * TabSelected command with a string key for that tab. Every tab, content view, subscription and
 * event hookup goes into one CompositeDisposable, which is released when the view is disposed with
 * disposing set to true.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
    public class ChannelOptionsPanelView : ThemedTextView
    {
        /// <summary>
        /// Supplies the four child view models, ChannelName and the TabSelected command that the
        /// rest of the class uses.
        /// </summary>
        private readonly ChannelOptionsPanelViewModel _viewModel;

        /// <summary>
        /// Collects the four tab containers, their content views, the localization and ChannelName
        /// subscriptions, and the ItemActivated unsubscription, so one Dispose call releases all of
        /// them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Resolved by name from the default container when each panel is constructed, and used
        /// only to create the four tab content views.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        #region Constructor

        public ChannelOptionsPanelView(ChannelOptionsPanelViewModel source)
        {
            _viewModel = source;

            // Builds the tabs and the bindings before the view model's Invalidate call, so the
            // controls and subscriptions already exist when it runs.
            InitUI();

            InvalidateControl();

            _viewModel.Invalidate();
        }

        #endregion Constructor

        #region CocoaView

        private void InitUI()
        {
            // The four tabs are created and handed to the item view in this same order: vertical,
            // probes, DSP, display.
            var verticalTab = CreateVerticalTabViewController();

            var probesTab = CreateProbesTabController();

            var dspTab = CreateDspTabController();

            var displayTab = CreateDisplayTabController();

            // Each tab container is disposed with the panel, in addition to the content view that
            // its Create method registered.
            disposables.Add(verticalTab);

            disposables.Add(probesTab);

            disposables.Add(dspTab);

            disposables.Add(displayTab);

            // Autoresizing translation is turned off so that the four edge constraints below alone
            // set the item view's frame.
            var itemView = new ThemedItemView(false, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // All four tabs are added with the same ConstantTable.c(28) value.
            itemView.AddItem(verticalTab, ConstantTable.c(28));
            itemView.AddItem(probesTab, ConstantTable.c(28));
            itemView.AddItem(dspTab, ConstantTable.c(28));
            itemView.AddItem(displayTab, ConstantTable.c(28));

            ContentView.AddSubview(itemView);

            // Multiplier 1 and constant 0 on every edge make the item view fill ContentView
            // exactly.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(itemView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });

            // The lambda captures the four tab instances so that HandleTabSelection can tell which
            // one was activated by comparing with Equals.
            Action<TabContainerView> tabSelected = tabView =>
                HandleTabSelection(tabView, verticalTab, probesTab, dspTab, displayTab);

            itemView.ItemActivated += tabSelected;

            // The handler is held in a variable so that the same delegate instance can be removed,
            // and disposing the collection detaches it.
            disposables.Add(Disposable.Create(() => itemView.ItemActivated -= tabSelected));
        }

        /// <summary>
        /// Creates the vertical tab: the locator builds a view for the runtime type of the child
        /// view model, the view is registered for disposal, and it is pinned to all four edges of
        /// the tab container's View. The other three Create methods follow the same steps.
        /// </summary>
        private TabContainerView CreateVerticalTabViewController()
        {
            // Create the Vertical Tab content view
            var control = _viewLocator.CreateView(_viewModel.VerticalTabViewModel.GetType(), _viewModel.VerticalTabViewModel) as NSView;

            // Registered before it is added to the tab, so disposing the panel also disposes the
            // content view.
            disposables.Add(control);

            control.TranslatesAutoresizingMaskIntoConstraints = false;

            // Create Vertical Tab
            var tabView = new TabContainerView("Toolbars.ChannelVerticalTabOptionLabel",
                "IconsImages.TabIcons_ChannelVertical_alpha_152x72", null, false);

            // Add the view to the Vertical Tab
            tabView.View.AddSubview(control);

            // The content view gets zero insets, so it resizes together with the tab container's
            // View.
            tabView.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });

            return tabView;
        }

        /// <summary>
        /// Same pattern as the vertical tab, for ProbesTabViewModel.
        /// </summary>
        private TabContainerView CreateProbesTabController()
        {
            // Create the Probes Tab content view
            var control = _viewLocator.CreateView(_viewModel.ProbesTabViewModel.GetType(), _viewModel.ProbesTabViewModel) as NSView;

            disposables.Add(control);

            control.TranslatesAutoresizingMaskIntoConstraints = false;

            // Create Probes Tab
            var tabView = new TabContainerView("Toolbars.ChannelProbeTabOptionLabel",
                "IconsImages.TabIcons_ChannelProbes_alpha_152x72", _viewModel.ProbesTabViewModel, false);

            tabView.View.AddSubview(control);

            tabView.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });

            return tabView;
        }

        /// <summary>
        /// Same pattern as the vertical tab, for DspTabViewModel, with null as the third argument.
        /// </summary>
        private TabContainerView CreateDspTabController()
        {
            // Create the Dsp Tab content view
            var control = _viewLocator.CreateView(_viewModel.DspTabViewModel.GetType(), _viewModel.DspTabViewModel) as NSView;

            disposables.Add(control);

            control.TranslatesAutoresizingMaskIntoConstraints = false;

            // Create Dsp Tab
            var tabView = new TabContainerView("Toolbars.ChannelDSPTabOptionLabel",
                "IconsImages.TabIcons_ChannelDsp_alpha_152x72", null, false);

            tabView.View.AddSubview(control);

            tabView.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });

            return tabView;
        }

        /// <summary>
        /// Same pattern as the vertical tab, for DisplayTabViewModel, with null as the third
        /// argument.
        /// </summary>
        private TabContainerView CreateDisplayTabController()
        {
            // Create the Display Tab content view
            var control = _viewLocator.CreateView(_viewModel.DisplayTabViewModel.GetType(), _viewModel.DisplayTabViewModel) as NSView;

            disposables.Add(control);

            control.TranslatesAutoresizingMaskIntoConstraints = false;

            // Create Display Tab
            var tabView = new TabContainerView("Toolbars.ChannelDisplayTabOptionLabel",
                "IconsImages.TabIcons_ChannelDisplay_alpha_152x72", null, false);

            tabView.View.AddSubview(control);

            tabView.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    tabView.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });

            return tabView;
        }

        /// <summary>
        /// Maps the activated tab to a string key and runs TabSelected with it. For example,
        /// activating dspTab sends "ChannelOptionsPanelDSPTab". The tabs are checked in order, so
        /// the first match wins.
        /// </summary>
        private void HandleTabSelection(TabContainerView tabView, TabContainerView verticalTab,
            TabContainerView probesTab, TabContainerView dspTab, TabContainerView displayTab)
        {
            string selectedTab = null;

            if (Equals(tabView, verticalTab))
                selectedTab = "ChannelOptionsPanelVerticalTab";
            else if (Equals(tabView, probesTab))
                selectedTab = "ChannelOptionsPanelProbesTab";
            else if (Equals(tabView, dspTab))
                selectedTab = "ChannelOptionsPanelDSPTab";
            else if (Equals(tabView, displayTab))
                selectedTab = "ChannelOptionsPanelDisplayTab";

            // A tab that matches none of the four leaves selectedTab null, and then the command is
            // not executed.
            if (selectedTab != null)
                _viewModel.TabSelected.Execute(selectedTab);
        }

        #endregion CocoaView

        #region 'On' overrides

        private void InvalidateControl()
        {
            // Binds TitleText to the localized heading, passing it through string.Format with one
            // argument. The returned subscription is kept so that disposal ends the binding.
            disposables.Add(this.Localize(() => TitleText, "Toolbars.ChannelOptionsPopupHeading",
                text => string.Format(text, "")));

            // ChannelName is pushed into ValueText whenever it changes; the returned subscription
            // is disposed with the view.
            disposables.Add(_viewModel.AttachMethodUp(() =>
                _viewModel.ChannelName,
                s => ValueText = s
            ));
        }

        /// <summary>
        /// With disposing true, everything in disposables is released before the base class cleans
        /// up. On the finalizer path only the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the CompositeDisposable disposes each item it holds, including the
                // delegate that removes the ItemActivated handler.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion 'On' overrides
    }
}
