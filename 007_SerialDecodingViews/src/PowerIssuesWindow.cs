/*
 * Shows a document-modal warning or error about a probe's power state and lets the user
 * acknowledge it. The constructor builds the view tree and hands control to the base
 * BindFinishedState, which calls BindContent unless the view model has already finished; it then
 * invalidates the view model. BindContent localizes the icon, title, message and OK button from
 * PowerState and follows theme changes. The OK button and the base closing step both end in
 * AcknowledgeAndClose, which runs the Acknowledge command and closes the window.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;
using Foundation;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
    public partial class PowerIssuesWindow : ModalMessageWindowBase
    {
        /// <inheritdoc />
        public PowerIssuesWindow(PowerIssuesViewModel powerIssuesViewModel) : base(powerIssuesViewModel, new CGRect(12, 12, 70, 73))
        {
            _powerIssuesViewModel = powerIssuesViewModel;
            // Initialize must run before BindFinishedState, because BindContent localizes
            // _imageView, _messageLabel and _okButton, which are created there; the view model
            // field is likewise set first so BindContent can read it.
            Initialize();
            BindFinishedState();
            _powerIssuesViewModel.Invalidate();
        }

        private new const NSWindowStyle StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;
        
        protected override void BindContent()
        {
            // The icon is picked once, when content is bound: Disconnected gives the error image
            // and any other state the warning image.
            CompositeDisposable.Add(
                _imageView.Localize(
                    ModalMessageLocalisations.ToImageResourceString(_powerIssuesViewModel.PowerState == ProbePowerState.Disconnected ? MessageType.Error : MessageType.Warning)
                ));
            // The title's resource key comes from ResourceStringFromPowerOnState, which receives
            // the values of the listed PowerState expression as its array argument.
            CompositeDisposable.Add(this.Localize(() => this.Title, _powerIssuesViewModel, new Expression<Func<object>>[] { () => _powerIssuesViewModel.PowerState }, ResourceStringFromPowerOnState));
            CompositeDisposable.Add(_messageLabel.Localize(() => _messageLabel.StringValue, _powerIssuesViewModel,
                new Expression<Func<object>>[] { () => _powerIssuesViewModel.PowerState },
                MessageStringFromPowerState));
            CompositeDisposable.Add(_okButton.Localize("CommonTerms.OK"));
            _okButton.Clicked += OnOKButtonClicked;
            // ApplyThemeColors is dispatched through the shared Synchronizer onto the main thread,
            // since it sets the window's BackgroundColor.
            CompositeDisposable.Add(Theme.ThemeChanged.Subscribe(_ => Synchronizer.InvokeOnMainThread(ApplyThemeColors)));
        }
        
        private void OnOKButtonClicked(object sender, EventArgs e)
        {
            AcknowledgeAndClose();
        }

        private void AcknowledgeAndClose()
        {
            _powerIssuesViewModel.Acknowledge.Execute(null);
            Close();
        }

        /// <summary>
        /// Called from the base class's closing step, so closing that way acknowledges through the
        /// same path as the OK button.
        /// </summary>
        protected override void OnAcknowledge()
        {
            AcknowledgeAndClose();
        }

        private NSImageView _imageView;
        /// <summary>
        /// Kept apart from the base Subscriptions: the base closing step clears only that set, so
        /// bindings stored here stay until Dispose.
        /// </summary>
        private readonly CompositeDisposable CompositeDisposable = new CompositeDisposable();
        private ThemedButton3 _okButton;
        private ThemedTextField2 _messageLabel;
        private PowerIssuesViewModel _powerIssuesViewModel;
        
        private void Initialize()
        {
            TitlebarAppearsTransparent = true;
            ApplyThemeColors();
            ContentView = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};
            _messageLabel = new ThemedTextField2 { Alignment = NSTextAlignment.Center, Highlighted = false, Editable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false };
            _imageView = new NSImageView { TranslatesAutoresizingMaskIntoConstraints = false };
            _okButton = new ThemedButton3 { TranslatesAutoresizingMaskIntoConstraints = false };
            ContentView.AddSubview(_messageLabel);
            ContentView.AddSubview(_okButton);
            ContentView.AddSubview(_imageView);
            // Content width is fixed at 378; height follows from the vertical chain of 19 top
            // margin, label height, 10 gap, 33 button and 75 below the button, so a 17-point label
            // gives a 154-point content view.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(ContentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 378),
                NSLayoutConstraint.Create(_imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(_imageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _messageLabel, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(_imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 43),
                NSLayoutConstraint.Create(_imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 43),
                NSLayoutConstraint.Create(_messageLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 19),
                NSLayoutConstraint.Create(_messageLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _imageView, NSLayoutAttribute.Right, 1, 5),
                NSLayoutConstraint.Create(_messageLabel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _messageLabel, NSLayoutAttribute.Bottom, 1, 10),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, -75),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 97),
                NSLayoutConstraint.Create(_okButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 33)
            });
        }
        
        void ApplyThemeColors()
        {
            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundColor);
        }

        static string ResourceStringFromPowerOnState(object[] values)
        {
            // Exactly one value, the PowerState, is expected; a null or differently sized array
            // throws.
            if (values == null || values.Length != 1)
                throw new ArgumentException("Resource string not provided. ");
            // A value that is not a ProbePowerState, null included, yields the CommonTerms.Empty
            // key.
            return values[0] is ProbePowerState powerState
                ? ModalMessageLocalisations.ToResourceString(powerState == ProbePowerState.Disconnected ? MessageType.Error : MessageType.Warning)
                : "CommonTerms.Empty";
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The window's own bindings are disposed before the base class disposes Subscriptions.
            if (disposing)
                CompositeDisposable.Dispose();
            base.Dispose(disposing);
        }
    }
}
