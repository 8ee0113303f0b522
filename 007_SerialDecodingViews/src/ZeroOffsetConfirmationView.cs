/*
 * Shows a modal confirmation dialog with a centred message and a Continue/Cancel button pair below
 * it, all driven by a ZeroOffsetConfirmationViewModel. The constructor builds the controls and
 * their Auto Layout constraints, then asks the view model to invalidate its state. BindContent
 * wires the controls' localized text, the commands and the theme-change handler. Every control and
 * subscription goes into one CompositeDisposable, which is released together when the window is
 * disposed.
 */
using System;
using AppKit;
using CoreGraphics;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs.ZeroOffset;

namespace SerialDecodingViews
{
	public class ZeroOffsetConfirmationView
		: ModalMessageWindowBase {
		/// <summary>
		/// Owns the three controls and every subscription made in BindContent, so that one Dispose
		/// call releases all of them.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
	    private readonly ZeroOffsetConfirmationViewModel _viewModel;
	    private ThemedTextField2 _messageTextField;
	    private ThemedButton3 _continueButton;
	    private ThemedButton3 _cancelButton;

	    public ZeroOffsetConfirmationView(ZeroOffsetConfirmationViewModel viewModel) 
            : base(viewModel, new CGRect(ConstantTable.c(12), ConstantTable.c(12), ConstantTable.c(77), ConstantTable.c(30)))
	    {
	        _viewModel = viewModel;

	        TitlebarAppearsTransparent = true;
	        BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundColor);

	        SetUpView();

	        BindFinishedState();

	        // Invalidate is called last, after the controls exist and the finished-state binding
	        // is in place.
	        _viewModel.Invalidate();
	    }

        /// <summary>
        /// Set once and never cleared, so OnAcknowledge runs Cancel at most once for each window.
        /// The Cancel button is bound straight to the command and does not go through this flag.
        /// </summary>
        private bool _isHandlingCancel;

	    protected override void OnAcknowledge()
	    {
	        if (_isHandlingCancel) return;

            _isHandlingCancel = true;

	        _viewModel.Cancel.Execute(null);
	    }

	    /// <summary>
	    /// The text field and the button panel are placed by constraints only, so each view turns
	    /// off autoresizing-mask translation.
	    /// </summary>
	    private void SetUpView()
        {  
            _messageTextField = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                UsesSingleLineMode = false,
                TextTheme = ThemeArgs.ForegroundColor,
                TranslatesAutoresizingMaskIntoConstraints = false,
                PreferredMaxLayoutWidth = ConstantTable.a(161)
            };
	        ContentView.AddSubview(_messageTextField);
	        _disposables.Add(_messageTextField);

	        // _continueButton setup
            _continueButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false
	        };
	        _disposables.Add(_continueButton);

            // _cancelButton setup
            _cancelButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false
	        };
	        _disposables.Add(_cancelButton);

            // The panel has no size of its own. The button constraints give it both: its width is
            // the continue width, plus the gap, plus the cancel width, and its height is the
            // button height.
            var buttonPanel = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};
	        ContentView.Add(buttonPanel);
	        buttonPanel.AddSubview(_continueButton);
	        buttonPanel.AddSubview(_cancelButton);
	        buttonPanel.AddConstraints(new []
	        {
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Left, 1f, 0),
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _cancelButton, NSLayoutAttribute.Left, 1f, ConstantTable.a(75)),
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Top, 1f, 0),
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Bottom, 1f, 0),
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(43)),
	            NSLayoutConstraint.Create(_continueButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(97)),
	            NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Right, 1f, 0),
	            NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Top, 1f, 0),
	            NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonPanel, NSLayoutAttribute.Bottom, 1f, 0),
	            NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(43)),
	            NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ConstantTable.a(97))
	        });

	        // The content view only centres the message and the panel horizontally, sets the
	        // message's vertical offset and pins the panel to the bottom. The panel's size comes
	        // from its own constraints.
	        ContentView.AddConstraints(new []
	        {
	            NSLayoutConstraint.Create(_messageTextField, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterY, 1f, ConstantTable.a(181)),
	            NSLayoutConstraint.Create(_messageTextField, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1f, 0f),
	            NSLayoutConstraint.Create(buttonPanel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1f, 0f),
	            NSLayoutConstraint.Create(buttonPanel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1f, ConstantTable.a(134))
	        });
	    }

	    /// <summary>
	    /// This method uses the controls that SetUpView creates, so it depends on those fields
	    /// already being set.
	    /// </summary>
	    protected override void BindContent()
	    {
            _disposables.Add(Theme.ThemeChanged.Subscribe(this.OnThemeChanged));

	        _disposables.Add(this.Localize(()=>Title, "Channel.ZeroChannelOffsets"));
	        // The message text is localized with the view model's channel name as its argument.
	        _disposables.Add(_messageTextField.Localize(()=>_messageTextField.StringValue, "Channel.ShortCircuitInput"
	            , _viewModel, () => _viewModel.ChannelName));

	        _disposables.Add(_continueButton.Localize("CommonTerms.Continue"));
	        _disposables.Add(_cancelButton.Localize("CommonTerms.Cancel"));

	        _disposables.Add(CommandBindingExtensions.BindCommand(_cancelButton, _viewModel.Cancel));
	        _disposables.Add(CommandBindingExtensions.BindCommand(_continueButton, _viewModel.Continue));
	    }

	    /// <summary>
	    /// The controls and subscriptions are released only on an explicit dispose, and before the
	    /// base window tears itself down.
	    /// </summary>
	    protected override void Dispose(bool disposing)
	    {
            if(disposing)
            _disposables.Dispose();
	        base.Dispose(disposing);
	    }
        private void OnThemeChanged(Theme obj)
        {
            // UpdateUI is sent to the main thread through the resolved synchronizer, since the
            // ThemeChanged subscription does not state which thread it raises on.
            VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(UpdateUI);
        }
        /// <summary>
        /// Only the window background is reapplied here. The message text field is themed through
        /// its TextTheme setting.
        /// </summary>
        private void UpdateUI()
        {
            this.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BackgroundColor);
        }
    }
}
