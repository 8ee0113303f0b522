/*
 * Shows a modal window with an animated spinner image, a message and a cancel button for a
 * SpinnerViewModel, which has no progress value. Construction follows a fixed order: store the
 * view model, build the controls and constraints, then call the base BindFinishedState.
 * BindContent attaches localized text to the title, label, spinner and button, binds the button to
 * the cancel command and follows theme changes. Acknowledging the window runs the same cancel
 * command.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
    public class SpinnerDialog : ModalMessageWindowBase
    {
        private StreamImageView Spinner;
        private readonly SpinnerViewModel ViewModel;
        private ThemedTextField2 label;
        private ThemedButton3 cancelButton;

        public SpinnerDialog(SpinnerViewModel viewModel):
            base(viewModel, new CGRect(ConstantTable.c(12), ConstantTable.c(12), ConstantTable.c(70), ConstantTable.c(73)))
        {
            // When the view model is null, ViewModel stays unset and neither the controls nor the
            // BindFinishedState call are set up.
            if (viewModel == null)
                return;

            ViewModel = viewModel;

            // The controls are built first, so their fields are set before the base binding step
            // begins.
            InitializeContent();

            base.BindFinishedState();
        }

        private void InitializeContent()
        {
            TitlebarAppearsTransparent = true;

            ContentView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Animates lets the image view play an animated image, and proportional scaling keeps
            // the spinner's shape inside the square size set by its constraints.
            Spinner = new StreamImageView
            {
                CanDrawSubviewsIntoLayer = true,
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                Animates = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            label = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center
            };

            cancelButton = new ThemedButton3();

            ContentView.AddSubview(Spinner);
            ContentView.AddSubview(label);
            ContentView.AddSubview(cancelButton);

            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DefaultStyle);

            // Every subview has autoresizing-mask translation turned off, so only the explicit
            // constraints place them.
            var subviews = ContentView.Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // Unlike a chained stack, each control is placed on its own: the label has a fixed
            // width, is centred horizontally and is offset vertically from the content centre; the
            // button is sized and pinned to the bottom; the spinner is a fixed square whose centre
            // sits a fixed distance from the left edge and on the label's vertical centre, so it
            // lines up beside the message.
            ContentView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterY, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(28)),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(Spinner, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(43)),
                NSLayoutConstraint.Create(Spinner, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(43)),
                NSLayoutConstraint.Create(Spinner, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, ConstantTable.a(38)),
                NSLayoutConstraint.Create(Spinner, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, label, NSLayoutAttribute.CenterY, 1, 0)
            });
        }

        protected override void BindContent()
        {
            Subscriptions.Add(this.Localize(() => Title, ViewModel.Title));
            Subscriptions.Add(label.Localize(ViewModel.Message));
            // The spinner also gets localized text through a fixed key, kept in Subscriptions like
            // the other bindings.
            Subscriptions.Add(Spinner.Localize("CommonTerms.Spinner"));
            Subscriptions.Add(cancelButton.Localize("CommonTerms.Cancel"));
            Subscriptions.Add(CommandBindingExtensions.BindCommand(cancelButton, ViewModel.CancelCommand));
            Subscriptions.Add(Theme.ThemeChanged.Subscribe(OnThemeChanged));

            // Invalidate runs last, after every binding above is in place.
            ViewModel.Invalidate();
        }

        protected override void OnAcknowledge()
        {
            // Closing by acknowledgement runs the cancel command unless the view model is already
            // disposed.
            if (!ViewModel.IsDisposed) ViewModel.CancelCommand.Execute(null);
        }

        private void OnThemeChanged(Theme theme)
        {
            // The background change is sent to the main thread because AppKit views must be
            // updated there.
            Synchronizer.InvokeOnMainThread(ChangeColours);
        }

        private void ChangeColours()
        {
            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DefaultStyle);
        }
    }
}
