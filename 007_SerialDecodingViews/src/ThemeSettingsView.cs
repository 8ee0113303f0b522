/*
 * Shows the theme section of the preferences: a localized caption above a button that runs the
 * theme view model's PressButton command. The constructor builds the controls and constraints
 * first and only then calls Invalidate on the view model. The label, its localization subscription
 * and the button are collected in one CompositeDisposable, and Dispose detaches the click handler
 * before disposing them.
 */
using System;
using System.Reactive.Disposables;
using Foundation;
using AppKit;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Settings;

namespace SerialDecodingViews
{
    public class ThemeSettingsView : NSView
    {
        private SettingsThemeViewModel viewModel;
        private ThemedButton3 themeButton;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public ThemeSettingsView(SettingsThemeViewModel viewModel)
        {
            this.viewModel = viewModel;
            Build();
            // Runs after Build, so the label, button and click handler already exist when the view
            // model is invalidated.
            this.viewModel.Invalidate();
        }

        private void Build()
        {
            ThemedTextField2 label = new ThemedTextField2() { TranslatesAutoresizingMaskIntoConstraints = false, Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Left, Font = AppFonts.SystemFontMedium };
            disposables.Add(label);
            // Localize returns a disposable, and keeping it here ties the label's localization
            // link to this view's lifetime.
            disposables.Add(label.Localize("Toolbars.Settings.Preferences.ThemeLabel"));
            AddSubview(label);
            this.themeButton = new ThemedButton3() { Title = "Change Theme", TranslatesAutoresizingMaskIntoConstraints = false, Font = AppFonts.SystemFontMedium };
            disposables.Add(this.themeButton);
            AddSubview(this.themeButton);
            this.themeButton.Clicked += new EventHandler(this.OnChangeThemeClicked);
            NSView nSView = this;
            NSLayoutConstraint[] nSLayoutConstraint = new NSLayoutConstraint[8];
            nSLayoutConstraint[0] = NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f);
            nSLayoutConstraint[1] = NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f);
            nSLayoutConstraint[2] = NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f);
            nSLayoutConstraint[3] = NSLayoutConstraint.Create(this.themeButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f);
            // The button sits 5 points below the label. With the bottom constraint, this view's
            // height is the label's height plus 5 plus the button's 22.
            nSLayoutConstraint[4] = NSLayoutConstraint.Create(this.themeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1f, 5f);
            // Width is 0.7 times this view's width plus 1; for a view 300 points wide, the button
            // is 211 points wide.
            nSLayoutConstraint[5] = NSLayoutConstraint.Create(this.themeButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 0.7f, 1f);
            nSLayoutConstraint[6] = NSLayoutConstraint.Create(this.themeButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22f);
            nSLayoutConstraint[7] = NSLayoutConstraint.Create(this.themeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f);
            nSView.AddConstraints(nSLayoutConstraint);
        }

        private void OnChangeThemeClicked(object sender, EventArgs e)
        {
            viewModel.PressButton.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same target and method compares equal to the one added in
                // Build, so this removes that handler.
                this.themeButton.Clicked -= new EventHandler(this.OnChangeThemeClicked);
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
