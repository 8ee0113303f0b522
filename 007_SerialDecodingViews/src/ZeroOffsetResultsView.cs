/*
 * Builds a themed modal dialog that reports a zero-offset result as a centred message above a bar
 * holding Retry and Cancel buttons. The constructor sets the window's look, lays out the controls
 * with auto layout, then invalidates the view model. BindContent picks the message: with an
 * overrange warning the text is built from the view model's overranged range, otherwise a fixed
 * failure string is localized. Labels, command bindings, theme and title subscriptions and the
 * created controls all go into one CompositeDisposable that Dispose releases.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using System.Reactive.Disposables;
using Velbebex.ViewModels.Dialogs.ZeroOffset;

namespace SerialDecodingViews
{
	public class ZeroOffsetResultsView : ModalMessageWindowBase
	{
		/// <summary>
		/// Collects subscriptions and the three created controls so that a single Dispose call
		/// tears them all down together.
		/// </summary>
		readonly CompositeDisposable _subscriptions = new CompositeDisposable();
		readonly ZeroOffsetResultsViewModel _viewModel;

		/// <summary>
		/// Set the first time acknowledgement runs the Cancel command, so repeated acknowledgements
		/// are ignored.
		/// </summary>
		bool _cancelled;
		ThemedTextField2 _failureText;
		NSView _buttonBar;
		ThemedButton3 _cancelButton;
		ThemedButton3 _retryButton;
		/// <summary>
		/// Resolved from the IoC container under that instance name; Localised uses it to look up
		/// both the range text and the message format.
		/// </summary>
		Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

		public ZeroOffsetResultsView(ZeroOffsetResultsViewModel viewModel)
			: base(viewModel, new CGRect(12, 12, 77, 30))
		{
			this._viewModel = viewModel;

			TitlebarAppearsTransparent = true;
			// The same colour is reapplied in OnPostThemeChanged, so the window follows theme
			// switches.
			BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BarBg);

			InitControls();
			BindFinishedState();
			// Runs last, after the controls and bindings above exist.
			_viewModel.Invalidate();
		}

		void InitControls()
		{
			// Initialise custom controls
			_failureText = new ThemedTextField2 { Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, 
											Alignment = NSTextAlignment.Center, UsesSingleLineMode = false, 
											TextTheme = ThemeArgs.ForeText, 
											TranslatesAutoresizingMaskIntoConstraints = false, PreferredMaxLayoutWidth = 355 };
			_buttonBar = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
			_retryButton = new ThemedButton3 { TranslatesAutoresizingMaskIntoConstraints = false };
			_subscriptions.Add(_retryButton);
			_cancelButton = new ThemedButton3 { TranslatesAutoresizingMaskIntoConstraints = false };
			_subscriptions.Add(_cancelButton);

			// Add controls to the hierarchy
			ContentView.AddSubview(_failureText);
			// The message sits centred, 20 points above the vertical middle, and wraps at 355
			// points; the button bar is centred and 24 points above the bottom edge.
			ContentView.AddSubview(_buttonBar);

			_subscriptions.Add(_failureText);

			_buttonBar.AddSubview(_retryButton);
			_buttonBar.AddSubview(_cancelButton);

			// Layout out the views using auto layout
			ContentView.AddConstraints(new[] {
				NSLayoutConstraint.Create(_failureText, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
										   ContentView, NSLayoutAttribute.CenterY, 1, -20),
				NSLayoutConstraint.Create(_failureText, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal,
										   ContentView, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(_buttonBar, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal,
										   ContentView, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(_buttonBar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
										   ContentView, NSLayoutAttribute.Bottom, 1, -24)
			});
			// Both buttons are pinned to the bar's top and bottom, 67 by 30 each with a 5-point
			// gap, so the bar sizes itself to 67 + 5 + 67 = 139 by 30.
			_buttonBar.AddConstraints(new[] {
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
				                           _buttonBar, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
				                           _cancelButton, NSLayoutAttribute.Left, 1, -5),
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
				                           _buttonBar, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
				                           _buttonBar, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
										   1, 30),
				NSLayoutConstraint.Create(_retryButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
										   1, 67),
				NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
										   _buttonBar, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
										   _buttonBar, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
										   _buttonBar, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
										   1, 30),
				NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
										   1, 67)
			});
		}

		protected override void BindContent()
		{
			_subscriptions.Add(Theme.ThemeChanged.Subscribe(OnThemeChanged));
			_subscriptions.Add(this.Localize(() => Title, "Channel.ZeroChannelOffsets"));
			if (_viewModel.IsOverrangeWarning)
			{
				// Registers Localised against OverrangedRange; the direct call that follows fills
				// the text for the current value straight away.
				this._subscriptions.Add(this._viewModel.AttachMethodUp(() => _viewModel.OverrangedRange, Localised));
				Localised(_viewModel.OverrangedRange);
			}
			else
				_subscriptions.Add(_failureText.Localize("Legacy.ZeroOffsetDialogTextFailure"));
			_subscriptions.Add(_retryButton.Localize("Legacy.DialogCommands.Retry"));
			_subscriptions.Add(CommandBindingExtensions.BindCommand(_retryButton, _viewModel.Continue));
			_subscriptions.Add(_cancelButton.Localize("CommonTerms.Cancel"));
			_subscriptions.Add(CommandBindingExtensions.BindCommand(_cancelButton, _viewModel.Cancel));
		}

		/// <summary>
		/// Builds the overrange message: the range becomes a resource key (CommonTerms.Empty when
		/// null), that key is looked up, and the result is substituted into the overrange format.
		/// If the format is missing, "{0}" leaves just the range text; if the range text is
		/// missing, the format gets an empty string.
		/// </summary>
		private void Localised(Range<EngineeringNumber> range)
		{
			var rangeResource = range.ToResourceString(1, true) ?? "CommonTerms.Empty";
			var rangeString = _localizer.GetString(rangeResource) ?? string.Empty;
			var stringResource = _localizer.GetString("Channel.ZeroOffsetOverrange") ?? "{0}";
			this._failureText.StringValue = string.Format(stringResource, rangeString);
		}

		#region Events

		/// <summary>
		/// Treats acknowledging the modal as cancelling, sending Cancel at most once.
		/// </summary>
		protected override void OnAcknowledge()
		{
			if (_cancelled)
				return;

			// Prevent multiple cancel events being sent
			_cancelled = true;
			_viewModel.Cancel.Execute(null);
		}

		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// Subscriptions are released only on an explicit dispose, not from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_subscriptions.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Theme

		/// <summary>
		/// The theme notification may arrive on another thread, so the colour update is marshalled
		/// to the main thread, where AppKit objects must be changed.
		/// </summary>
		void OnThemeChanged(Theme theme)
		{
			VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(OnPostThemeChanged);
		}

		void OnPostThemeChanged()
		{
			BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.BarBg);
		}

		#endregion Theme
	}
}
