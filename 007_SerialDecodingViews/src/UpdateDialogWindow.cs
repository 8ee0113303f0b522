/*
 * Shows a modal AppKit dialog that offers a software update, laid out in code with Auto Layout and
 * driven by an UpdateDialogViewModel. The constructor builds the views and then calls
 * BindFinishedState, followed by Invalidate on the view model. BindContent, an override, fills in
 * localized text, shows the installed and available versions, wires the button and checkbox events
 * and follows the release notes text. The yes and no buttons run the view model's OkCommand or
 * CancelCommand and then close the window, while OnAcknowledge only closes it. Every view and
 * subscription goes into one CompositeDisposable, which is released in Dispose.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.Cocoa;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class UpdateDialogWindow : ModalMessageWindowBase
    {
        private readonly UpdateDialogViewModel vm;
        /// <summary>
        /// Owns both the created views and the event and binding subscriptions, so one Dispose call
        /// tears down the whole dialog.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable ();
        /// <summary>
        /// Not a direct subview of ContentView: it is the document view of releaseNotesScroll.
        /// </summary>
        private ThemedTextView2 releaseNotes;
        private ThemedTextField2 infoMessage;
        private ThemedTextField2 releaseNotesLabel;
        private ThemedButton3 yesButton;
        private ThemedButton3 noButton;
        private ThemedTextField2 dontDisplayAgainMessage;
        private ThemedScrollView releaseNotesScroll;
        private NSButton checkbox;

        public UpdateDialogWindow (UpdateDialogViewModel viewModel) : base (viewModel, new CGRect (ConstantTable.c (12), ConstantTable.c (12), ConstantTable.c (67), ConstantTable.c (70)))
        {
            vm = viewModel;
            // With no view model the window is left empty, with no views, bindings or Invalidate
            // call, and disposables stays empty.
            if (vm == null)
                return;
            TitlebarAppearsTransparent = true;
            BackgroundColor = ThemeColorExtensions.ToNSColor (ThemeArgs.ModalDialogWindowBackground);
            BuildWindow ();
            BindFinishedState ();
            // Called last, after the window is built and bound, so anything it raises reaches
            // controls that already exist.
            vm.Invalidate ();
        }

        private void BuildWindow ()
        {
            // A fresh content view replaces the window's default one, with autoresizing
            // translation off so it can take part in Auto Layout.
            ContentView = new NSView () {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            infoMessage = new ThemedTextField2 () {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                PreferredMaxLayoutWidth = ConstantTable.a (74)
            };
            // Each created view is added to disposables so that Dispose releases it together with
            // the subscriptions.
            disposables.Add (infoMessage);
            ContentView.AddSubview (infoMessage);

            releaseNotesLabel = new ThemedTextField2 () {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };
            disposables.Add (releaseNotesLabel);
            ContentView.AddSubview (releaseNotesLabel);

            releaseNotesScroll = new ThemedScrollView () {
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true
            };
            disposables.Add (releaseNotesScroll);
            ContentView.AddSubview (releaseNotesScroll);
            releaseNotes = new ThemedTextView2 () {
                Alignment = NSTextAlignment.Left,
                VerticallyResizable = true,
                HorizontallyResizable = false,
                AutoresizingMask = NSViewResizingMask.WidthSizable,
                RichText = true,
                Editable = false
            };
            disposables.Add (releaseNotes);
            // Placed inside the scroll view rather than in ContentView, so it scrolls vertically
            // and keeps its WidthSizable mask to follow the scroll view's width.
            releaseNotesScroll.DocumentView = releaseNotes;

            yesButton = new ThemedButton3 ();
            disposables.Add (yesButton);
            ContentView.AddSubview (yesButton);
            noButton = new ThemedButton3 ();
            disposables.Add (noButton);
            ContentView.AddSubview (noButton);

            // The title is empty because the visible text comes from dontDisplayAgainMessage,
            // which the constraints place to its right.
            checkbox = new NSButton {Title = string.Empty};
            disposables.Add (checkbox);

            // The Switch type makes the button a checkbox whose State toggles between Off and On,
            // which DontDisplayAgain reads.
            checkbox.SetButtonType (NSButtonType.Switch);
            ContentView.AddSubview (checkbox);

            dontDisplayAgainMessage = new ThemedTextField2 () {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                TextTheme = ThemeArgs.ModalDialogWindowForeground,
                Alignment = NSTextAlignment.Left
            };
            disposables.Add (dontDisplayAgainMessage);
            ContentView.AddSubview (dontDisplayAgainMessage);

            // Turns off autoresizing-mask translation for the direct subviews so the constraints
            // below fully place them; releaseNotes is not among them and keeps its mask.
            foreach (var item in ContentView.Subviews)
                item.TranslatesAutoresizingMaskIntoConstraints = false;

            // Stacks infoMessage, releaseNotesLabel and releaseNotesScroll from the top, each 10
            // points below the one above and 10 points from the left edge. yesButton sits at the
            // right and noButton at the left with matching tops, and the checkbox sits 5 points
            // under noButton with its label attached to its right side.
            ContentView.AddConstraints (new [] {
                NSLayoutConstraint.Create (infoMessage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1,
                    10),
                NSLayoutConstraint.Create (infoMessage, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create (infoMessage, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right,
                    1, ConstantTable.a (75)),
                NSLayoutConstraint.Create (releaseNotesLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, infoMessage, NSLayoutAttribute.Bottom,
                    1, 10),
                NSLayoutConstraint.Create (releaseNotesLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left,
                    1, 10),
                NSLayoutConstraint.Create (releaseNotesLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right,
                    1, ConstantTable.a (75)),
                NSLayoutConstraint.Create (releaseNotesScroll, NSLayoutAttribute.Top, NSLayoutRelation.Equal, releaseNotesLabel, NSLayoutAttribute.Bottom,
                    1, 10),
                NSLayoutConstraint.Create (releaseNotesScroll, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create (releaseNotesScroll, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1, ConstantTable.a (75)),
                // this is something of a hack, the height actually depends on how many lines of text it actually contains
                NSLayoutConstraint.Create (releaseNotesScroll, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute,
                    1, ConstantTable.a (144)),
                NSLayoutConstraint.Create (yesButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, releaseNotesScroll, NSLayoutAttribute.Bottom,
                    1, 10),
                NSLayoutConstraint.Create (yesButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Bottom, 1, ConstantTable.a (75)),
                NSLayoutConstraint.Create (yesButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Right, 1, ConstantTable.a (75)),
                NSLayoutConstraint.Create (yesButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute,
                    1, ConstantTable.a (97)),
                NSLayoutConstraint.Create (yesButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute,
                    1, ConstantTable.a (43)),
                NSLayoutConstraint.Create (noButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, yesButton,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (noButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Bottom, 1, ConstantTable.a (75)),
                NSLayoutConstraint.Create (noButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    ContentView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create (noButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
                    1, ConstantTable.a (97)),
                NSLayoutConstraint.Create (noButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, ConstantTable.a (43)),
                NSLayoutConstraint.Create (checkbox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, noButton,
                    NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create (checkbox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create (checkbox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView,
                    NSLayoutAttribute.Bottom, 1, -5),
                NSLayoutConstraint.Create (dontDisplayAgainMessage, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    checkbox, NSLayoutAttribute.Top, 1, 5),
                NSLayoutConstraint.Create (dontDisplayAgainMessage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    checkbox, NSLayoutAttribute.Bottom, 1, -5),
                NSLayoutConstraint.Create (dontDisplayAgainMessage, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    checkbox, NSLayoutAttribute.Right, 1, 0)});
        }

        protected override void BindContent ()
        {
            // Resolved by name on each call and used only for the info message format string
            // below.
            Localizer localizerManager = VelbebexIoC.Default.Resolve<Localizer> ("VelbebexIoC.DefaultInstanceName");
            disposables.Add (releaseNotesLabel.Localize ("CommonTerms.UpdatesDialogReleaseNotes"));
            // Each Activated event copies the checkbox state back to the view model through
            // DontDisplayAgain.
            disposables.Add (Observable.FromEventPattern (h => checkbox.Activated += h, h => checkbox.Activated -= h)
                    .Subscribe (_ => DontDisplayAgain ()));
            disposables.Add (this.Localize (() => Title, "CommonTerms.UpdateDialogHeading"));
            // Both versions are passed as format arguments to the localized template; the text is
            // set once here rather than through Localize, so no disposable is kept for it.
            infoMessage.StringValue = string.Format (localizerManager.GetString ("CommonTerms.UpdateDialogWindowsAndMacMessage"), vm.InstalledSoftwareVersion, vm.AvailableSoftwareVersion);
            disposables.Add (noButton.Localize ("CommonTerms.No"));
            // The checkbox and, further down, its label are hidden, yet their event, text and
            // state are still bound in this method.
            checkbox.Hidden = true;
            disposables.Add (Observable.FromEventPattern (h => noButton.Clicked += h, h => noButton.Clicked -= h)
                .Subscribe (_ => Cancel ()));
            // Routes ReleaseNotesMessage changes to OnMessageChange; the returned disposable ends
            // that attachment when the window is disposed.
            disposables.Add (vm.AttachMethodUp (() => vm.ReleaseNotesMessage, OnMessageChange));
            dontDisplayAgainMessage.Hidden = true;
            disposables.Add (Observable.FromEventPattern (h => yesButton.Clicked += h, h => yesButton.Clicked -= h)
                .Subscribe (_ => OkSelected ()));
            disposables.Add (yesButton.Localize ("CommonTerms.Yes"));
            disposables.Add (dontDisplayAgainMessage.Localize ("CommonTerms.DisplayAgainMessage"));
            // Starts the checkbox from the view model's current value, so reopening the dialog
            // shows the stored choice.
            checkbox.State = vm.DontDisplayAgain ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        private void OkSelected ()
        {
            // The command runs before Close so the view model gets the choice while the window
            // still exists.
            vm.OkCommand.Execute (null);
            Close ();
        }

        private void Cancel ()
        {
            // Same order as OkSelected: the view model is told first, then the window closes.
            vm.CancelCommand.Execute (null);
            Close ();
        }

        private void DontDisplayAgain ()
        {
            var newValue = checkbox.State;
            // Only Off and On change the view model; any other state, such as Mixed, leaves
            // DontDisplayAgain as it was.
            switch (newValue) {
            case NSCellStateValue.Off:
                vm.DontDisplayAgain = false;
                break;
            case NSCellStateValue.On:
                vm.DontDisplayAgain = true;
                break;
            }
        }

        /// <summary>
        /// Closes without running OkCommand or CancelCommand, unlike the two button handlers.
        /// </summary>
        protected override void OnAcknowledge ()
        {
            Close ();
        }

        private void OnMessageChange (string newMessage)
        {
            // The newMessage argument is not read; the current ReleaseNotesMessage is compared
            // with the text view and assigned only when it differs, so an unchanged message does
            // not rewrite the view.
            if (!string.Equals (releaseNotes.Value, vm.ReleaseNotesMessage)) {
                releaseNotes.Value = vm.ReleaseNotesMessage;
            }
        }

        protected override void Dispose (bool disposing)
        {
            // Only an explicit dispose releases the views and subscriptions; the finalizer path
            // passes false and leaves them to their own cleanup.
            if (disposing) {
                this.disposables.Dispose ();
            }
            base.Dispose (disposing);
        }
    }
}
