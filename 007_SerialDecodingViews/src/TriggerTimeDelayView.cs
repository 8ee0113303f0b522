/*
 * Provides a single icon button that toggles a boolean trigger-delay setting on its view model. A
 * click flips CurrentValue; a binding on CurrentValue then re-themes the button as active or
 * normal, and a second binding ties the button's Enabled state to the view model's IsAvailable.
 * The button is laid out to fill this view.
 */
using System;
using System.Reactive.Disposables;

using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;

using AppKit;
using Foundation;

namespace SerialDecodingViews
{
    public class TriggerTimeDelayView : NSView
    {
        private readonly TriggerTimeDelayEnabledViewModel _viewModel;
        private ThemedButton3 _themedButton;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public TriggerTimeDelayView(TriggerTimeDelayEnabledViewModel viewModel)
        {
            _viewModel = viewModel;

            CreateUI();
            // Bindings need the button, so CreateUI must run first; UpdateUI then invalidates the
            // view model once the bindings are attached.
            InitializeBindings();
            UpdateUI();
        }

        private void UpdateUI()
        {
            _viewModel.Invalidate();
        }

        private void CreateUI()
        {
		    _themedButton = new ThemedButton3
            {
                Title = "", 
                TranslatesAutoresizingMaskIntoConstraints = false,
                BorderTheme = ThemeArgs.ButtonContent,
                HighlightedBorderTheme = ThemeArgs.ComponentContentActive,
                BackgroundTheme = ThemeArgs.ComponentNormal,
                HighlightedBackgroundTheme = ThemeArgs.ComponentActive,
                Font = AppFonts.SystemFont
            };

		    AddSubview(_themedButton);

            this.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(_themedButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_themedButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_themedButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_themedButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            });
        }

	    private void InitializeBindings()
        {
            // Loads the localized icon at 20 by 20 points.
            _disposables.Add(_themedButton.LocalizeImage("Toolbars.TriggerDelayEnableIcon", 20, 20));

            _themedButton.Clicked += ThemedButton_Clicked;
            _disposables.Add(_themedButton.AttachMethodUp(_viewModel, () => _viewModel.CurrentValue, OnViewModelCurrentValueChanged));
            // Keeps the button clickable only while the view model reports the setting as
            // available.
            _disposables.Add(_themedButton.AttachPropertyUp(() => _themedButton.Enabled, _viewModel, () => _viewModel.IsAvailable));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnViewModelCurrentValueChanged(bool value)
        {
            // true gives the active background and border, false restores the normal look set in
            // CreateUI.
            _themedButton.BackgroundTheme = value ? ThemeArgs.ComponentActive : ThemeArgs.ComponentNormal;
            _themedButton.BorderTheme = value ? ThemeArgs.ComponentContentActive : ThemeArgs.ButtonContent;
        }

        private void ThemedButton_Clicked(object sender, System.EventArgs e)
        {
            // Negates the current value, so true becomes false and false becomes true.
            _viewModel.CurrentValue = _viewModel.CurrentValue == false;
        }
    }
}
