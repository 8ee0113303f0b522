/*
 * Shows a modal window with a message, a determinate progress bar and a cancel button, all driven
 * by a ProgressViewModel. The constructor stores the view model, builds the controls and their
 * Auto Layout constraints, then starts the base class binding step with BindFinishedState.
 * BindContent ties the title, message and button caption to localized text, links the button to
 * the view model's cancel command, makes the bar follow Current and reacts to theme changes.
 * Acknowledging the window also runs the cancel command.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
    public class ProgressDialog : ModalMessageWindowBase
    {
        private readonly ProgressViewModel ViewModel;
        private NSProgressIndicator bar;
        private ThemedTextField2 label;
        private ThemedButton3 cancelButton;

        /// <summary>
        /// A null view model leaves ViewModel unset and skips both control creation and the
        /// BindFinishedState call, although the base constructor still receives the null.
        /// </summary>
        public ProgressDialog(ProgressViewModel viewModel) :
            base(viewModel, new CGRect(ConstantTable.c(12), ConstantTable.c(12), ConstantTable.c(70), ConstantTable.c(73)))
        {
            if (viewModel == null)
                return;

            ViewModel = viewModel;

            // This runs before BindFinishedState, so the label, bar and button fields already hold
            // their controls when the base binding step starts.
            InitializeContent();

            base.BindFinishedState();
        }

        private void InitializeContent()
        {
            TitlebarAppearsTransparent = true;

            // A new content view replaces the window's default one, and every constraint below is
            // added to it.
            ContentView = new NSView
            {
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

            // The bar is determinate, so its DoubleValue is drawn as a position between MinValue
            // and MaxValue, both read from the constant table.
            bar = new NSProgressIndicator
            {
                Indeterminate = false,
                MinValue = ConstantTable.d(3),
                MaxValue = ConstantTable.d(6)
            };

            cancelButton = new ThemedButton3();

            ContentView.AddSubview(label);
            ContentView.AddSubview(bar);
            ContentView.AddSubview(cancelButton);

            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DefaultStyle);

            // Turning off TranslatesAutoresizingMaskIntoConstraints on every subview lets only the
            // constraints below decide the frames; otherwise autoresizing masks would add
            // constraints that could conflict with them.
            var subviews = ContentView.Subviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // Vertically the controls form a chain: the label sits 10 points below the content
            // top, the bar 10 below the label, the button 10 below the bar, and the button's
            // bottom is pinned to the content bottom, so this stack sets the content height. The
            // label and bar share a left inset of 10 and the same right offset; the button has a
            // fixed width and height and is centred.
            ContentView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 10),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Bottom, 1, 10),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(28)),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75))
            });
        }

        protected override void BindContent()
        {
            // Each binding returns a handle that is kept in Subscriptions; the title and message
            // come from the view model, and the button caption comes from a fixed localization
            // key.
            Subscriptions.Add(this.Localize(() => Title, ViewModel.Title));
            Subscriptions.Add(label.Localize(ViewModel.Message));
            Subscriptions.Add(cancelButton.Localize("CommonTerms.Cancel"));
            Subscriptions.Add(CommandBindingExtensions.BindCommand(cancelButton, ViewModel.CancelCommand));
            // This binding makes the bar's DoubleValue follow ViewModel.Current.
            Subscriptions.Add(bar.AttachPropertyUp(ViewModel, () => bar.DoubleValue, () => ViewModel.Current));
            Subscriptions.Add(Theme.ThemeChanged.Subscribe(OnThemeChanged));

            // Invalidate is called only after every subscription above has been added.
            ViewModel.Invalidate();
        }

        protected override void OnAcknowledge()
        {
            // Acknowledging the window counts as cancelling; the IsDisposed check skips the
            // command once the view model has been disposed.
            if (!ViewModel.IsDisposed) ViewModel.CancelCommand.Execute(null);
        }

        private void OnThemeChanged(Theme theme)
        {
            // AppKit properties such as BackgroundColor must be changed on the main thread, so the
            // update is sent there whatever thread raises ThemeChanged.
            Synchronizer.InvokeOnMainThread(ChangeColours);
        }

        private void ChangeColours()
        {
            // Uses the same colour source as InitializeContent, so after a theme switch the
            // background is set the same way as when the window was built.
            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DefaultStyle);
        }
    }
}
