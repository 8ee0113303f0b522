/*
 * Builds a fixed-size, document-modal dialog that shows localized usage-statistics text with a
 * Continue button, and ties its closing to a view model. The constructor sets the window style,
 * builds and lays out the views, and then binds the view model. Every localization, binding and
 * subscription goes into one disposable bag, which is released when the window is disposed. The
 * button, the Escape key and the view model's DialogOpen turning false all end in CloseCommand.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.GarraRio;
using Velbebex.Services.Helpers;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.MainWindow;
using System.Reactive.Disposables;
using System.Linq.Expressions;

namespace SerialDecodingViews
{
    public class UsageStatisticsNotificationWindow : NSWindow
    {

        private const NSWindowStyle DefaultStyle = NSWindowStyle.Closable | NSWindowStyle.Titled | NSWindowStyle.DocModal;
        private readonly UsageStatisticsNotificationViewModel _viewModel;
        private ThemedButton3 _continueButton;

        /// <summary>
        /// Holds every disposable created in ShowContent and AttachViewModel so they can all be
        /// released together in Dispose.
        /// </summary>
        CompositeDisposable _bag = new CompositeDisposable();

        public UsageStatisticsNotificationWindow(UsageStatisticsNotificationViewModel viewModel)
        {
            _viewModel = viewModel;
            StyleMask = DefaultStyle;
            // ShowContent must run before AttachViewModel, because AttachViewModel binds
            // _continueButton, which stays null until ShowContent creates it.
            ShowContent();
            AttachViewModel(_viewModel);
        }

        private void ShowContent()
        {
            // The disposable returned when the title is localized is kept in the bag, so it lives
            // exactly as long as the window.
            _bag.Add(this.Localize(() => Title, "CommonTerms.UsageStatisticsNotificationHeader"));

            ContentView = new ThemedView { BackgroundTheme = ThemeArgs.Dialogs };
            NSTextField tExplanation = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            _continueButton = new ThemedButton3();
            _bag.Add(_continueButton);

            _bag.Add(tExplanation.Localize("CommonTerms.UsageStatisticsNotificationContent"));
            _bag.Add(_continueButton.Localize("CommonTerms.Continue"));

            ContentView.AddSubview(tExplanation);
            ContentView.AddSubview(_continueButton);

            // Autoresizing-mask translation is turned off for each subview so that only the
            // explicit constraints below place them.
            foreach (var view in ContentView.Subviews)
            {
                view.TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // The content is fixed at 400 by 150 points. The text is inset 12 points from the top,
            // left and right. The 75 by 30 button is centered horizontally, 5 points below the
            // text and 10 points above the bottom edge.
            ContentView.AddConstraints(new[] {
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 400),
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 150),
                NSLayoutConstraint.Create(tExplanation, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 12),
                NSLayoutConstraint.Create(tExplanation, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 12),
                NSLayoutConstraint.Create(tExplanation, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, -12),
                NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tExplanation, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, -10),
                NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 75),
                NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 30)
            });
        }

        void AttachViewModel(UsageStatisticsNotificationViewModel viewModel)
        {
            _bag.Add(_continueButton.BindCommand(viewModel.CloseCommand));
            // When DialogOpen reports false, the close command runs, so closing from the view
            // model uses the same path as the button.
            _bag.Add(viewModel.AttachMethodUp(() => viewModel.DialogOpen, b =>
            {
                if (!b)
                    viewModel.CloseCommand.Execute(null);
            }));
        }

        public override void KeyDown(NSEvent theEvent)
        {
            // Escape closes the dialog.
            if ((NSKey)theEvent.KeyCode == NSKey.Escape)
            {
                _viewModel.CloseCommand.Execute(null);
            }

            // The event still goes to the base class after Escape is handled, so default key
            // handling is kept.
            base.KeyDown(theEvent);
        }

        protected override void Dispose(bool disposing)
        {
            // The bag is released only on explicit disposal, while base disposal always runs.
            if (disposing)
            {
                _bag.Dispose();
            }

            base.Dispose(disposing);
        }
    }

}
