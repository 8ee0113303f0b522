/*
 * Builds a settings panel with a language tab and a preferences tab, and sends tab clicks to the
 * view model's TabSelected command as a name string. Each tab's content view is created from its
 * child view model through a view locator, and Auto Layout sizes it. The constructor builds the
 * tabs, then localizes the title, and only then calls Invalidate on the view model. Created views,
 * the event detachment and the localization binding all go into one CompositeDisposable, which is
 * released when Dispose(true) runs.
 */
using AppKit;
using Velbebex.Common.Types;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.OptionsPanel;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SerialDecodingViews
{
    /// <summary>
    /// OptionsPanelView2 represents the settings options panel.
    /// </summary>
    public class OptionsPanelView2 : ThemedTextView
    {
        #region Fields

        /// <summary>
        /// Holds the two child view models that become tab contents and the TabSelected command
        /// that tab clicks run.
        /// </summary>
        private readonly Velbebex.ViewModels.OptionsPanel.SettingsOptionPanelViewModel viewModel;

        private const string LanguageHeadingKey = "Toolbars.Settings.Languages.Heading";
        private const string PreferencesHeadingKey = "Toolbars.Settings.Preferences.Heading";
        private const string LanguageIconKey = "IconsImages.TabIcons_SettingsLanguages_alpha_152x72";
        private const string PreferencesIconKey = "IconsImages.TabIcons_SettingsPreferences_alpha_152x72";
        private const string LabelKey = "Toolbars.Settings.Label";

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Field initializers run before the constructor body, so the locator is ready when AddTabs
        /// calls CreateTab.
        /// </summary>
        private IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor for the settings options panel.
        /// </summary>
        ///
        /// <param name="model">An instance to <b>SettingsOptionPanel</b> model.</param>
        ///
        public OptionsPanelView2(Velbebex.ViewModels.OptionsPanel.SettingsOptionPanelViewModel model)
        {
            // Must be set before AddTabs, because CreateTab reads the child view models from it.
            this.viewModel = model;
            this.AddTabs();
            this.LocalizeLabel();
            // Runs last, so the tabs and the click handler already exist when the view model is
            // invalidated.
            this.viewModel.Invalidate();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Add all UI sub-views to the settings options panel.
        /// </summary>
        ///
        private void AddTabs()
        {
            TabContainerView languageTab;
            TabContainerView preferencesTab;
            ThemedItemView items;

            languageTab = this.CreateTab(LanguageHeadingKey, LanguageIconKey, this.viewModel.SettingsLanguageViewModel);
            disposables.Add(languageTab);

            preferencesTab = this.CreateTab(PreferencesHeadingKey, PreferencesIconKey, this.viewModel.SettingsPreferencesViewModel);
            disposables.Add(preferencesTab);

            // Auto Layout is used in place of the autoresizing mask, so the four edge constraints
            // below fully set its frame.
            items = new ThemedItemView(false, true) { TranslatesAutoresizingMaskIntoConstraints = false };
            disposables.Add(items);

            items.AddItem(languageTab, ConstantTable.c(3));
            items.AddItem(preferencesTab, ConstantTable.c(3));

            base.ContentView.AddSubview(items);
            // All four edges get multiplier 1 and constant 0, so the item strip fills the content
            // view exactly.
            base.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(items, NSLayoutAttribute.Top, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(items, NSLayoutAttribute.Left, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(items, NSLayoutAttribute.Right, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(items, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, base.ContentView, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Matches the clicked tab by reference to a name. Clicking preferencesTab runs
            // TabSelected.Execute("SettingsPreferences"), while a tab that matches neither leaves
            // tabName null and runs nothing.
            Action<TabContainerView> onTabSelected = t =>
            {
                string tabName = null;

                if (object.Equals(t, languageTab))
                {
                    tabName = "SettingsLanguage";
                }
                else if (object.Equals(t, preferencesTab))
                {
                    tabName = "SettingsPreferences";
                }

                if (tabName != null)
                {
                    viewModel.TabSelected.Execute(tabName);
                }
            };

            items.ItemActivated += onTabSelected;

            // Dispose detaches the handler through this entry, so the items view no longer holds a
            // closure that refers to this panel's view model.
            disposables.Add(Disposable.Create(() => items.ItemActivated -= onTabSelected));
        }

        /// <summary>
        /// Create a tab for the settings options panel.
        /// </summary>
        ///
        /// <param name="caption">The caption's name to be created for the tab.</param>
        /// <param name="icon">The icon to be created for the tab.</param>
        /// <param name="viewModel">The view model to be assigned to the tab.</param>
        ///
        /// <returns>The tab created.</returns>
        ///
        private TabContainerView CreateTab(string caption, string icon, ViewModelBase viewModel)
        {
            // The null is cast so the compiler can pick which constructor overload to use.
            var tab = new TabContainerView(caption, icon, (TabHasScrollbarViewModelBase)null, false);
            NSView view;

            this.disposables.Add(tab);

            //Add a built-in view to the tab
            view = viewLocator.CreateView(viewModel.GetType(), new object[] { viewModel }) as NSView;

            this.disposables.Add(view);

            view.TranslatesAutoresizingMaskIntoConstraints = false;
            // The view must be added as a subview before the constraints, because they link it to
            // tab.View. Top and left insets come from ConstantTable. The right constant of -1 puts
            // the view's edge 1 point inside the tab, and the bottom constant of -10 leaves 10
            // points.
            tab.View.AddSubview(view);

            //Initialize the constraints for the tab's view
            tab.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Top, 1, ConstantTable.a(14)),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Left, 1, ConstantTable.a(13)),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Right, 1, -1),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, tab.View, NSLayoutAttribute.Bottom, 1, -10)
            });

            return tab;
        }

        private void LocalizeLabel()
        {
            // The localization binding is disposable, so storing it here ends the title updates
            // when the panel is disposed.
            this.disposables.Add(this.Localize(() => TitleText, LabelKey));
        }

        #endregion Methods

        #region IDisposable Support

        /// <summary>
        /// Release all resources.
        /// </summary>
        ///
        /// <param name="disposing">
        /// True to release the managed resources.
        /// </param>
        ///
        protected override void Dispose(bool disposing)
        {
            // Only the explicit dispose path releases the composite, which holds the tabs, views,
            // item strip, handler detachment and label binding. Base disposal runs in both cases.
            if (disposing)
            {
                this.disposables.Dispose();
            }

            //Call base.Dispose() to clean the UI control resources.
            base.Dispose(disposing);
        }

        #endregion IDisposable Support
    }
}
