/*
 * Presents one advanced-option item as a compact, tail-truncating themed button whose title is a
 * localized resource string for the item's Value and whose colours follow the item's IsSelected
 * state. The constructor order matters: layout sets the initial theme from IsSelected, bindings
 * then subscribe to later IsSelected changes, wire the button to the Select command and attach the
 * localized title, and only after that is Invalidate called on the view model. Every subscription
 * goes into one CompositeDisposable that Dispose releases.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using Velbebex.Helpers.Extensions.Engineering;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;

    public class AdvancedOptionView : ThemedButton3
    {
        private readonly AdvancedOptionItemViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public AdvancedOptionView(AdvancedOptionItemViewModel viewModel)
        {
            this.viewModel = viewModel;          
            this.CreateLayout();
            this.CreateBindings();
            this.viewModel.Invalidate();
        }

        private void CreateLayout()
        {
            this.Title = string.Empty;           
            this.IsCompact = true;
            this.TextPadding = 4;
            this.TruncatesTail = true;
            this.LineBreakMode = NSLineBreakMode.TruncatingTail;
            // Applies the theme for the current selection right away, since the subscription in
            // CreateBindings is only added afterwards.
            this.onSelectedPropChanged(viewModel.IsSelected);
        }

        private void CreateBindings()
        {
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsSelected, this.onSelectedPropChanged));
            this.disposables.Add(CommandBindingExtensions.BindCommand(this, this.viewModel.Select));
            this.disposables.Add(this.Localize(() => this.Title, viewModel.Value.ToResourceString(3, false)));
        }

        private void onSelectedPropChanged(bool isSelected)
        {
            if (isSelected)
            {
                this.BackgroundTheme = ThemeArgs.GeneralDialogButtonLabelForegroundBorderBrush;
                this.TextTheme = ThemeArgs.GeneralDialogButtonSelected;
            }
            else
            {
                this.BackgroundTheme = ThemeArgs.GeneralDialogButtonLabelForegroundBrush;
                this.TextTheme = ThemeArgs.GeneralDialogButton;
            }
        }

        /// <summary>
        /// Subscriptions are released only on an explicit dispose, where disposing is true, and the
        /// base call always runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
