/*
 * Hosts a single compact themed button that shows a data-source item's Name, fills the whole view,
 * invokes the item's Select command when pressed, and switches between selected and unselected
 * theme pairs as the item's IsSelected changes. The constructor builds the button first, because
 * CreateBindings binds to it, and calls Invalidate on the view model last. The button and both
 * subscriptions share one CompositeDisposable, so disposing the view releases them together.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using Velbebex.MVVM.Base;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.Base;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;

    public class ChoiceItemView : NSView
    {
        private readonly DataSourceItemViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private ThemedButton3 button;

        public ChoiceItemView(DataSourceItemViewModel viewModel) 
        {
            this.viewModel = viewModel;
            this.CreateLayout();
            this.CreateBindings();
            this.viewModel.Invalidate();
        }

        private void CreateLayout()
        {
            // The title is copied from Name once here and no binding updates it later; turning off
            // autoresizing-mask translation lets the constraints below decide the button's frame.
            this.button = new ThemedButton3() 
            { 
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = viewModel.Name, 
                IsCompact = true,
                TextPadding = 4,
                TruncatesTail = true,
                LineBreakMode = NSLineBreakMode.TruncatingTail
            };

            this.disposables.Add(this.button);
            this.AddSubview(this.button);

            // Each edge is pinned to the same edge of this view with multiplier 1 and offset 0, so
            // the button's frame always equals the view's bounds.
            this.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0f),
                NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0f),
                NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0f),
                NSLayoutConstraint.Create(this.button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0f)
            });
        }

        private void CreateBindings()
        {
            this.disposables.Add(CommandBindingExtensions.BindCommand(this.button, this.viewModel.Select));

            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsSelected, this.onSelectedPropChanged));
        }

        /// <summary>
        /// The button's theme is set only through this handler; CreateLayout applies none.
        /// </summary>
        private void onSelectedPropChanged(bool isSelected)
        {
            if (isSelected)
            {
                this.button.BackgroundTheme = ThemeArgs.GeneralDialogButtonLabelForegroundBorderBrush;
                this.button.TextTheme = ThemeArgs.GeneralDialogButtonSelected;
            }
            else
            {
                this.button.BackgroundTheme = ThemeArgs.GeneralDialogButtonLabelForegroundBrush;
                this.button.TextTheme = ThemeArgs.GeneralDialogButton;
            }
        }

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
