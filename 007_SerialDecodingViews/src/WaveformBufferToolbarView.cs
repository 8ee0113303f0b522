/*
 * Builds a 30-point-high toolbar strip in which a borderless button holds a buffer heading, the
 * current value and a total, with step buttons on either side. The controls are bound to the view
 * model for text, commands, hover and enabled state, and all bindings are released together on
 * Dispose.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Toolbars;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class WaveformBufferToolbarView : NSView
    
    {
        
        readonly WaveformBufferToolbarViewModel viewModel;
        
        ThemedTextField2 _label;
        
        ThemedTextField2 textBox;
        
        ThemedTextField2 totalTextBox;
        
        NSButton _scrollbar;
        
        StepperView scrollbar;
        
        readonly CompositeDisposable subscriptionTokens = new CompositeDisposable();
        
        public WaveformBufferToolbarView(WaveformBufferToolbarViewModel viewModel)
        {
            this.viewModel = viewModel;
    
            // Controls must exist before BindControls subscribes to them, and Invalidate runs last
            // so the view model's values arrive after the bindings are attached.
            this.InitializeComponent();
            this.BindControls();
            this.viewModel.Invalidate();
        }
    
        void InitializeComponent()
        {
            this._label = new ThemedTextField2
            {
                Bordered = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Alignment = NSTextAlignment.Center,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                DrawsBackground = false,
                TextTheme = ThemeArgs.SoftKeyHeaderFont,
                Font = AppFonts.SystemFontMedium,
            };
            this.subscriptionTokens.Add(this._label);

            this.textBox = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bordered = false,
                Alignment = NSTextAlignment.Center,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                DrawsBackground = false,
                TextTheme = ThemeArgs.SoftKeyValueFont,
                Font = AppFonts.SystemFontLarge,
                StringValue = "Current",
            };
            this.subscriptionTokens.Add(this.textBox);

            ConstrainedContainerView currentContainer = new ConstrainedContainerView(this.textBox)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            this.totalTextBox = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bordered = false,
                Alignment = NSTextAlignment.Center,
                Editable = false,
                Enabled = false,
                Bezeled = false,
                DrawsBackground = false,
                TextTheme = ThemeArgs.SoftKeyValueFont,
                Font = AppFonts.SystemFontExtraSmall,
                StringValue = "Total",
            };
            this.subscriptionTokens.Add(this.totalTextBox);

            ConstrainedContainerView totalContainer = new ConstrainedContainerView(this.totalTextBox)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            this._scrollbar = new NSButton
            {
                Enabled = true,
                Bordered = false,
                BezelStyle = NSBezelStyle.Rounded,
                Title = "",
                Alignment = NSTextAlignment.Center,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            this._scrollbar.AddSubview(this._label);
            this._scrollbar.AddSubview(currentContainer);
            this._scrollbar.AddSubview(totalContainer);
    
            NSButton _scrollbar = this._scrollbar;
            _scrollbar.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(this._label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Top, 1f, 2f),
                NSLayoutConstraint.Create(this._label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this._label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(this._label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 19f),
                NSLayoutConstraint.Create(currentContainer, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.CenterY, 1f, 0f),
                NSLayoutConstraint.Create(currentContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(currentContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(currentContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 53f),
                NSLayoutConstraint.Create(totalContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(totalContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(totalContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._scrollbar, NSLayoutAttribute.Bottom, 1f, 99f),
                NSLayoutConstraint.Create(totalContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 8f),
            });

            ScrollButtons scrollButtons = new ScrollButtons(this._scrollbar, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 24,
            };
            scrollButtons.CornerRadius = (nfloat)IndicatorStyle.DefaultSpacing;
            this.scrollbar = scrollButtons;

            this.scrollbar.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            this.scrollbar.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            this.AddSubview(this.scrollbar);
                
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(this.scrollbar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(this.scrollbar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this.scrollbar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(this.scrollbar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 30f)
            });
        }
    
        /// <summary>
        /// Each binding returns a disposable that is kept in subscriptionTokens. The total text is
        /// localized using NumberElements, and the left and right buttons run Previous and Next.
        /// </summary>
        void BindControls()
        {
            this.subscriptionTokens.Add(this._label.Localize("CommonTerms.Buffer"));
            this.subscriptionTokens.Add(this.totalTextBox.Localize("Toolbars.CircularBufferTextBox", this.viewModel, () => this.viewModel.NumberElements));
            this.subscriptionTokens.Add(this.textBox.AttachPropertyUp(viewModel, () => this.textBox.StringValue, () => this.viewModel.CurrentIndex));
            this.subscriptionTokens.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this.scrollbar.LeftButton, this.viewModel.Previous));
            this.subscriptionTokens.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this.scrollbar.RightButton, this.viewModel.Next));
            this.subscriptionTokens.Add(this.scrollbar.AttachPropertyUp(viewModel, () => this.scrollbar.IsHovered, () => this.viewModel.IsPanelOpen));
            this.subscriptionTokens.Add(this._scrollbar.AttachPropertyUp(viewModel, () => _scrollbar.Enabled, () => this.viewModel.IsAvailable));
            this.subscriptionTokens.Add(this._scrollbar.AttachObserver(this.viewModel.ShowPanel));
        }
        
        protected override void Dispose(bool disposing)
        {
            // Bindings are torn down only on explicit disposal, not during finalization.
            if (disposing)
                this.subscriptionTokens.Dispose();
            base.Dispose(disposing);
        }
    }
}
