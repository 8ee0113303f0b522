/*
 * Builds a window that follows a device's recovery and lets the user cancel it, driven by a
 * DeviceLostViewModel. SetupComponents creates the views and their constraints, and it must run
 * before SetupBindings, which reads the label and button fields it fills. The view model's
 * RecoveryStage feeds two paths: the localized status text, and TransitionToStage, which updates
 * the status view and ends the dialog on Failed or Reopened. Both the cancel button and those
 * stages reach the view model's Cancel command through CancelClick, which lets it run once. Every
 * binding, subscription and delayed cancel is held in one CompositeDisposable that Dispose
 * releases.
 */
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Dialogs;
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.Common.Types;
using Velbebex.Interfaces;
using Velbebex.Interop.MacOSX;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Services.Themes;


namespace SerialDecodingViews
{
	public partial class DeviceLostImpl : NSWindow
	{
		#region Fields and Constructors

		/// <summary>
		/// Source of the variant, serial, image id and recovery stage shown here, and of the Cancel
		/// command the dialog runs.
		/// </summary>
		private readonly Velbebex.ViewModels.Dialogs.DeviceLostViewModel _viewModel;

		private const NSWindowStyle _windowMask =
			NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;

		/// <summary>
		/// Collects localization bindings, the stage and click subscriptions and any scheduled
		/// cancel, so that one Dispose call releases them all.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		/// <summary>
		/// One-shot guard shared by NativeCloseAndDispose and CancelClick; once either sets it,
		/// neither acts again.
		/// </summary>
		private bool _isClosed;

		/// <summary>
		/// Assigned in SetupComponents; its text is set only by the RecoveryStage binding in
		/// SetupBindings.
		/// </summary>
		private ThemedTextField2 _recoveryStatusLabel;
		private ThemedButton3 _cancelButton;
		private DeviceStatusView _deviceStatusView;

		/// <summary>
		/// Closes the window at most once, and only when isClosed is true; a false argument does
		/// nothing. Because CancelClick sets the same flag, calling this after a cancel has started
		/// returns without closing. PerformClose simulates a click on the close button, so the
		/// window's normal close handling runs.
		/// </summary>
		protected virtual void NativeCloseAndDispose(bool isClosed)
		{
			if (!isClosed || _isClosed)
				return;

			// The flag is set before PerformClose, so a call made again while the window is
			// closing sees it and returns.
			_isClosed = true;

			PerformClose(null);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Positions every subview only with constraints, with horizontal offsets measured from the
		/// content view's centre. Worked numbers: the image is 50 by 50 because its height equals
		/// its width; its centre sits 152 points right of centre, and it spans from the top down to
		/// the cancel button. The 53 by 20 cancel button is centred, with its bottom 99 points
		/// above the content bottom. The 33 by 33 status view sits under the recovery label, whose
		/// centre is 25 points left of centre. Both 105-wide text labels are centred vertically on
		/// the image.
		/// </summary>
		private void SetupComponents()
		{
			// The returned disposable is stored so that the title localization is released
			// together with the window.
			_disposables.Add(this.Localize(() => Title, "DeviceOpening.DeviceDisconnected"));

			ContentView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

			_deviceStatusView = new DeviceStatusView { ConstraintActive = false };
			ContentView.AddSubview(_deviceStatusView);

			_recoveryStatusLabel = new ThemedTextField2
			                       {
				                       Enabled = true,
				                       Editable = false,
				                       Bezeled = false,
				                       Bordered = false,
				                       DrawsBackground = false,
				                       Alignment = NSTextAlignment.Center
			                       };
			ContentView.AddSubview(_recoveryStatusLabel);

			// Variant is copied once into a multi-line label; a later change in the view model
			// does not update it.
			var deviceDescriptionLabel = new ThemedTextField2
			                             {
				                             Enabled = true,
				                             Editable = false,
				                             Bezeled = false,
				                             Bordered = false,
				                             DrawsBackground = false,
				                             Alignment = NSTextAlignment.Center,
				                             UsesSingleLineMode = false,
				                             TranslatesAutoresizingMaskIntoConstraints = false,
				                             StringValue = _viewModel.Variant
			                             };
			ContentView.AddSubview(deviceDescriptionLabel);

			var serialLabel = new ThemedTextField2
			                  {
				                  Enabled = true,
				                  Editable = false,
				                  Bezeled = false,
				                  Bordered = false,
				                  DrawsBackground = false,
				                  Alignment = NSTextAlignment.Center,
				                  StringValue = _viewModel.Serial
			                  };
			ContentView.AddSubview(serialLabel);

			var imageView = new NSImageView
			                {
				                ImageScaling = NSImageScale.ProportionallyUpOrDown
			                };
			// The image is chosen by localizing the view model's image id, and that binding is
			// also kept for disposal.
			_disposables.Add(imageView.Localize(_viewModel.ImageId));
			ContentView.AddSubview(imageView);

			_cancelButton = new ThemedButton3();
			_disposables.Add(_cancelButton.Localize("DeviceOpening.CancelRecovery"));
			ContentView.AddSubview(_cancelButton);

			// Clears the autoresizing flag on every subview added above. Without it, AppKit would
			// add autoresizing constraints that conflict with the explicit ones below.
			foreach (var subview in ContentView.Subviews)
				subview.TranslatesAutoresizingMaskIntoConstraints = false;

			//Setup constraints
			ContentView.AddConstraints(new[]
			                           {
				                           NSLayoutConstraint.Create(_recoveryStatusLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				                           NSLayoutConstraint.Create(_recoveryStatusLabel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, -25),
				                           NSLayoutConstraint.Create(_deviceStatusView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _recoveryStatusLabel, NSLayoutAttribute.Bottom, 1, 0),
				                           NSLayoutConstraint.Create(_deviceStatusView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _recoveryStatusLabel, NSLayoutAttribute.CenterX, 1, 0),
				                           NSLayoutConstraint.Create(_deviceStatusView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _cancelButton, NSLayoutAttribute.Top, 1, 0),
				                           NSLayoutConstraint.Create(_deviceStatusView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 33),
				                           NSLayoutConstraint.Create(_deviceStatusView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, _deviceStatusView, NSLayoutAttribute.Width, 1, 0),
				                           NSLayoutConstraint.Create(deviceDescriptionLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 105),
				                           NSLayoutConstraint.Create(deviceDescriptionLabel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 175),
				                           NSLayoutConstraint.Create(deviceDescriptionLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.CenterY, 1, 0),
				                           NSLayoutConstraint.Create(serialLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 105),
				                           NSLayoutConstraint.Create(serialLabel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 48),
				                           NSLayoutConstraint.Create(serialLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.CenterY, 1, 0),
				                           NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				                           NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _cancelButton, NSLayoutAttribute.Top, 1, 0),
				                           NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Width, 1, 0),
				                           NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 50),
				                           NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 152),
				                           NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, -99),
				                           NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0),
				                           NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 53),
				                           NSLayoutConstraint.Create(_cancelButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 20)
			                           });
		}

		/// <summary>
		/// Each of the three subscriptions made here goes into _disposables, so disposing the
		/// window ends all of them.
		/// </summary>
		protected void SetupBindings()
		{
			// The selector receives the watched values as an array and returns a localization key.
			// For example, Searching gives DeviceOpening.RecoveryLost and Reopening gives
			// DeviceOpening.RecoveryReconnecting.
			_disposables.Add(_recoveryStatusLabel.Localize(() => _recoveryStatusLabel.StringValue,
			                                               _viewModel,
			                                               new Expression<Func<object>>[] { () => _viewModel.RecoveryStage },
			                                               obj =>
			                                               {
				                                               // Anything other than exactly one watched value
				                                               // yields the "{}" key.
				                                               if (obj == null || obj.Length != 1)
					                                               return "{}";

				                                               // The as-cast turns a value of any other type into
				                                               // null, which the null case maps to "{}".
				                                               switch (obj[0] as DeviceRecoveryStage?)
				                                               {
					                                               case null:
						                                               return "{}";
					                                               case DeviceRecoveryStage.Lost:
					                                               case DeviceRecoveryStage.Disconnected:
					                                               case DeviceRecoveryStage.Waiting:
					                                               case DeviceRecoveryStage.Searching:
						                                               return "DeviceOpening.RecoveryLost";
					                                               case DeviceRecoveryStage.Reconnecting:
					                                               case DeviceRecoveryStage.Reopening:
						                                               return "DeviceOpening.RecoveryReconnecting";
					                                               case DeviceRecoveryStage.Reopened:
						                                               return "DeviceOpening.RecoveryOpened";
					                                               // Failed has no case of its own, so it falls here,
					                                               // as does any stage not listed.
					                                               default:
						                                               return "DeviceOpening.RecoveryFailed";
				                                               }
			                                               }));

			// Every reported stage goes to TransitionToStage, which may end the dialog through
			// CancelClick.
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.RecoveryStage,
			                                             stage => TransitionToStage(stage)));

			// FromEventPattern attaches the Clicked handler on subscription and removes it when
			// the subscription is disposed. A click cancels with no delay.
			_disposables.Add(Observable
			                 .FromEventPattern<EventHandler, EventArgs>(
			                                                            _ => _cancelButton.Clicked += _,
			                                                            _ => _cancelButton.Clicked -= _)
			                 .Subscribe(_ => CancelClick()));
		}

		/// <summary>
		/// Runs the Cancel command at most once per window: the first call sets _isClosed, and
		/// later calls, from the button or from a stage change, return at once. The delay is in
		/// milliseconds: 0 runs on the main thread right away, while any other value, such as 110
		/// after Reopened, schedules the run on the main scheduler.
		/// </summary>
		private void CancelClick(int delay = 0)
		{
			if (_isClosed)
				return;

			_isClosed = true;

			if (delay == 0)
			{
				SharedSynchronizer.InvokeOnMainThread(ExecuteCancel);
				return;
			}

			// The scheduled item is stored in _disposables, so disposing the window before the
			// delay expires cancels the pending command.
			_disposables.Add(SharedSynchronizer
				.MainScheduler
				.Schedule(false,
				TimeSpan.FromMilliseconds(delay),
				(_, __) =>
				{
					ExecuteCancel();
					return null;
				}));
		}


		/// <summary>
		/// Shared end point of both cancel paths, always running on the main thread; the command
		/// gets null as its parameter.
		/// </summary>
		private void ExecuteCancel()
		{
			_viewModel.Cancel.Execute(null);
		}

		/// <summary>
		/// Managed resources are released only when disposing is true, and the base disposal runs
		/// in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Resolved once for the type from the IoC container under the given name, shared by every
		/// instance and used to marshal work onto the main thread.
		/// </summary>
		protected static ISynchronizer SharedSynchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

		/// <summary>
		/// The theme argument is ignored, and the synchronizer is resolved again on each call
		/// rather than taken from SharedSynchronizer.
		/// </summary>
		private void OnThemeChanged(Theme theme)
		{
			//ensures the theme infect transitions happen on the ui thred
			VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName")
			       .InvokeOnMainThread(SetTheme);
		}

		/// <summary>
		/// Always applies the dark theme colour as the background, whatever theme was reported.
		/// </summary>
		private void SetTheme()
		{
			BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Dark);
		}

		/// <summary>
		/// Failed cancels at once. Reopened first shows Open on the status view and then cancels
		/// after 110 ms. Every other stage shows Recovering. Status view updates are marshalled to
		/// the main thread.
		/// </summary>
		private void TransitionToStage(DeviceRecoveryStage stage)
		{
			switch (stage)
			{
				case DeviceRecoveryStage.Failed:
					CancelClick(0);
					break;
				case DeviceRecoveryStage.Reopened:
					SharedSynchronizer.InvokeOnMainThread(() => _deviceStatusView.SetDeviceState(DeviceInstanceState.Open));
					// If a cancel has already run, for example from the button, this call does
					// nothing, though the status view still switches to Open.
					CancelClick(110);
					break;
				default:
					SharedSynchronizer.InvokeOnMainThread(() => _deviceStatusView.SetDeviceState(DeviceInstanceState.Recovering));
					break;
			}
		}
	}
}
