/*
 * Shows one themed button per language in the view model's LanguageList, stacked vertically, and
 * keeps the view model's CurrentLanguage and the button highlighting in step. Each click looks up
 * the clicked button's language in a dictionary and writes it to CurrentLanguage. Every button
 * also has a binding that re-themes it whenever CurrentLanguage changes, so exactly the matching
 * button shows as selected. All bindings, the buttons and the stack view go into one
 * CompositeDisposable that is released on dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

using Velbebex.ViewModels.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;

using AppKit;
using CoreGraphics;
using Foundation;

namespace SerialDecodingViews
{
    public class LanguageSelectorView : NSView
    {
        /// <summary>
        /// Source of the language list and owner of CurrentLanguage, which both the click handler
        /// and the per-button bindings read or write.
        /// </summary>
        private readonly SettingsLanguageViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private NSStackView _themedView;
        /// <summary>
        /// Maps each created button back to its language so the single shared click handler can
        /// tell which language was picked; keys are new button instances, so a repeated language in
        /// the list still adds without a key clash.
        /// </summary>
        private Dictionary<ThemedButton3, string> _buttonLanguageDictionary = new Dictionary<ThemedButton3, string>();

        public LanguageSelectorView(SettingsLanguageViewModel viewModel)
        {
            _viewModel = viewModel;

            CreateUI();
            // Runs after CreateUI so the bindings attached there already exist when the view model
            // is invalidated.
            UpdateUI();
        }

        private void UpdateUI()
        {
            _viewModel.Invalidate();
        }

        private void CreateUI()
        {
            // Vertical stack with 5 points between buttons; it is pinned to all four edges below,
            // so it fills this view.
            _themedView = new NSStackView { TranslatesAutoresizingMaskIntoConstraints = false, Orientation = NSUserInterfaceLayoutOrientation.Vertical, Spacing = 5, Distribution = NSStackViewDistribution.EqualSpacing };
            
            _disposables.Add(_themedView);

            foreach (var language in _viewModel.LanguageList)
            {
                AddCustomButton(language);
            }

            AddSubview(_themedView);

            this.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(_themedView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_themedView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_themedView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_themedView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            });
        }

        private void AddCustomButton(string language)
        {
            // Starts with the unselected themes; the CurrentLanguage binding below swaps them when
            // this button's language is current.
            var themedButton = new ThemedButton3 { TranslatesAutoresizingMaskIntoConstraints = false, TextTheme = ThemeArgs.ButtonContent, HighlightedTextTheme = ThemeArgs.ComponentContentSelected, BackgroundTheme = ThemeArgs.ComponentNormal, HighlightedBackgroundTheme = ThemeArgs.ComponentSelected, Font = AppFonts.SystemFont };

            _buttonLanguageDictionary.Add(themedButton, language);

            _disposables.Add(themedButton.AttachMethodUp(_viewModel, () => _viewModel.CurrentLanguage, currentLanguage =>
            {
                // Compares against the language captured for this button, e.g. button "En" with
                // currentLanguage "En" gets the selected background and text, every other button
                // reverts to normal.
                themedButton.BackgroundTheme = (language == currentLanguage) ? ThemeArgs.ComponentSelected : ThemeArgs.ComponentNormal;
                themedButton.TextTheme = (language == currentLanguage) ? ThemeArgs.ComponentContentSelected : ThemeArgs.ButtonContent;
            }));

            _disposables.Add(themedButton);

            _themedView.AddArrangedSubview(themedButton);

            _themedView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(themedButton, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, default, NSLayoutAttribute.NoAttribute, 1, 40),
                NSLayoutConstraint.Create(themedButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _themedView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(themedButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _themedView, NSLayoutAttribute.Right, 1, 0)
            });

            themedButton.Clicked += ThemedButtonOnClicked;

            // The resource key is built from the language, so "En" looks up
            // "Toolbars.LanguageEnText" for the title.
            _disposables.Add(themedButton.Localize(() => themedButton.Title, $"Toolbars.Language{language}Text"));
        }

        private void ThemedButtonOnClicked(object sender, EventArgs e)
        {
            if (sender is ThemedButton3 themedButton)
            {
                // Only buttons created in AddCustomButton subscribe to this handler, so the lookup
                // finds their entry.
                _viewModel.CurrentLanguage = _buttonLanguageDictionary[themedButton];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the disposables, which include the buttons
                // themselves, are disposed.
                foreach (var push in _buttonLanguageDictionary)
                {
                    push.Key.Clicked -= ThemedButtonOnClicked;
                }

                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
