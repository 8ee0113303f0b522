/*
 * Builds a modal yes/no confirmation window for a ConfirmationViewModel, with a question icon, a
 * localized message, Yes and No buttons and an optional "don't show again" row. The constructor
 * lays out the controls with Auto Layout and then calls the base binding. BindContent attaches
 * localization subscriptions and click handlers, which forward the user's choice to the view
 * model's Yes, No or Cancel commands. Theme-change and localization subscriptions share one
 * CompositeDisposable that Dispose releases. The _isClosingFlag field makes sure Cancel runs only
 * when the dialog is dismissed without a Yes or No answer.
 */
namespace SerialDecodingViews
{
	using System;
	using System.Reactive.Linq;
	using Foundation;
	using AppKit;
	using Velbebex.Common.Types.Messaging;
	using Velbebex.Helpers.Messaging;
	using Velbebex.MVVM.Base;
	using Velbebex.MVVM.Cocoa;
	using Velbebex.MVVM.Interfaces;
	using Velbebex.MVVM.IoC;
	using Velbebex.ViewModels.Dialogs;
	using Velbebex.Services.Themes;
	using CoreGraphics;

	public class ConfirmationDialog : ModalMessageWindowBase
	{
		private const NSWindowStyle WindowStyle = NSWindowStyle.Titled |
		                                          NSWindowStyle.Closable |
		                                          NSWindowStyle.DocModal;

		private readonly System.Reactive.Disposables.CompositeDisposable _subscriptionManager = new System.Reactive.Disposables.CompositeDisposable();
		private readonly ConfirmationViewModel _navigationContext;
		/// <summary>
		/// Set by the Yes and No handlers and by the first acknowledge, so that Cancel is not
		/// executed after an answer has been given or a second time.
		/// </summary>
		private bool _isClosingFlag;

		private ThemedTextField2 _message;
		private NSImageView _messageImage;

		/// <summary>
		/// Transparent button that hosts the checkbox and its label, so a click anywhere in the row
		/// can toggle the checkbox.
		/// </summary>
		private NSButton _dontShowAgainButton;
		private NSButton _dontShowAgainCheckbox;
		
		private ThemedButton3 _yesButton;
		private ThemedButton3 _noButton;

		private ThemedTextField2 _dontShowAgainMessage;

		private NSView _container;


		public ConfirmationDialog(ConfirmationViewModel navigationContext)
			: base(navigationContext, new CGRect(ConstantTable.c(12), ConstantTable.c(12), ConstantTable.c(72), ConstantTable.c(12)))
		{
			// The field is stored before the null check, so a dialog built with null keeps a null
			// context and gets no controls, bindings or theme subscription.
			this._navigationContext = navigationContext;

			if (this._navigationContext == null)
				return;

			TitlebarAppearsTransparent = true;


			this.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DialogBackground);

			// Controls are created before the base binding and Invalidate run, because BindContent
			// localizes and wires these fields and would find them null otherwise.
			this.InitializeControls();
			base.BindFinishedState();
			this._navigationContext.Invalidate();

			// The subscription lives in _subscriptionManager, so disposing the dialog stops theme
			// updates from reaching a closed window.
			this._subscriptionManager.Add(Theme.ThemeChanged
				.Subscribe(this.OnThemeChanged));
		}


		private void OnThemeChanged(Theme theme)
		{
			// The background is set through the main-thread synchronizer because ThemeChanged may
			// fire on another thread and AppKit views must be changed on the main thread. The new
			// color is read again from ThemeArgs instead of from the theme argument.
			VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(() => this.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.DialogBackground));
		}


		private void InitializeControls()
		{
			// Every control is placed inside this container, and the container is pinned to all
			// four edges of ContentView at the end of this method, so the window content follows
			// the container's constraints.
			this._container = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

			// Multi-line, centered and capped by PreferredMaxLayoutWidth, so a long message wraps
			// and grows taller instead of widening the window.
			this._message = new ThemedTextField2
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Center,
				UsesSingleLineMode = false,
				TextTheme = ThemeArgs.LabelStandard,
				TranslatesAutoresizingMaskIntoConstraints = false,
				PreferredMaxLayoutWidth = ConstantTable.a(113)
			};
			this._container.AddSubview(this._message);

			this._messageImage = new NSImageView { TranslatesAutoresizingMaskIntoConstraints = false };
			this._container.AddSubview(this._messageImage);

			this._yesButton = new ThemedButton3();
			this._container.AddSubview(this._yesButton);

			this._noButton = new ThemedButton3();
			this._container.AddSubview(this._noButton);

			this._dontShowAgainButton = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};

			// The checkbox has an empty title, and its visible text comes from
			// _dontShowAgainMessage placed to its right.
			this._dontShowAgainCheckbox = new NSButton { Title = "" };
			this._dontShowAgainCheckbox.SetButtonType(NSButtonType.Switch);
			this._dontShowAgainButton.AddSubview(this._dontShowAgainCheckbox);

			this._dontShowAgainMessage = new ThemedTextField2
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				TextTheme = ThemeArgs.LabelStandard,
				Alignment = NSTextAlignment.Left
			};
			this._dontShowAgainButton.AddSubview(this._dontShowAgainMessage);

			this._container.AddSubview(this._dontShowAgainButton);

			ViewLayoutHelpers.LayoutSubviewsRecursively(this._container);

			// The icon and the message are both pinned 5 points below the container top. The
			// message starts 10 points right of the icon. The Yes button's top is only
			// GreaterThanOrEqual to the message bottom plus 10, so a taller message pushes both
			// buttons down. The No button shares the Yes button's top.
			this._container.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(this._message, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Top, 1, 5),
				NSLayoutConstraint.Create(this._message, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._messageImage, NSLayoutAttribute.Right, 1, 10),
				NSLayoutConstraint.Create(this._message, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Right, 1, ConstantTable.a(75)),

				NSLayoutConstraint.Create(this._messageImage, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(43)),
				NSLayoutConstraint.Create(this._messageImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(43)),
				NSLayoutConstraint.Create(this._messageImage, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Left, 1, 10),
				NSLayoutConstraint.Create(this._messageImage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Top, 1, 5),

				NSLayoutConstraint.Create(this._yesButton, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, this._message, NSLayoutAttribute.Bottom, 1, 10),
				NSLayoutConstraint.Create(this._yesButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.CenterX, 1, ConstantTable.a(176)),
				NSLayoutConstraint.Create(this._yesButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, ConstantTable.a(53)),
				NSLayoutConstraint.Create(this._yesButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 30),

				NSLayoutConstraint.Create(this._noButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._yesButton, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._noButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.CenterX, 1, ConstantTable.a(53)),
				NSLayoutConstraint.Create(this._noButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(53)),
				NSLayoutConstraint.Create(this._noButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 30)
			});

			// The two branches close the vertical constraint chain in different ways. With the row
			// shown, it sits 9 below the No button and 5 above the container bottom. Without it,
			// the No button's bottom is pinned 5 above the container bottom.
			if (this._navigationContext.DisplayAgain)
			{
				// Inside the row, the checkbox fills the full height at the left edge. The label
				// starts 2 points after the checkbox and is offset 1 point down from the row top.
				this._dontShowAgainButton.AddConstraints(new[]
				{
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Bottom, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(24)),
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, ConstantTable.a(24)),

					NSLayoutConstraint.Create(this._dontShowAgainMessage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Top, 1, 1),
					NSLayoutConstraint.Create(this._dontShowAgainMessage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Bottom, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainMessage, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._dontShowAgainCheckbox, NSLayoutAttribute.Right, 1, 2),
					NSLayoutConstraint.Create(this._dontShowAgainMessage, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._dontShowAgainButton, NSLayoutAttribute.Right, 1, 0)
				});

				this._container.AddConstraints(new[]
				{
					NSLayoutConstraint.Create(this._dontShowAgainButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this._noButton, NSLayoutAttribute.Bottom, 1, 9),
					NSLayoutConstraint.Create(this._dontShowAgainButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Bottom, 1, -5),
					NSLayoutConstraint.Create(this._dontShowAgainButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Left, 1, 10),
					NSLayoutConstraint.Create(this._dontShowAgainButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Right, 1, ConstantTable.a(75))
				});
			}
			else
			{
				// The hidden row's parts get zero width so they add no horizontal size to the
				// layout.
				this._container.AddConstraints(new[]
				{
					NSLayoutConstraint.Create(this._dontShowAgainCheckbox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainMessage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0),
					NSLayoutConstraint.Create(this._dontShowAgainButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 0),
					NSLayoutConstraint.Create(this._noButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this._container, NSLayoutAttribute.Bottom, 1, -5)
				});
			}

			// Hiding is applied on top of the constraints, so the row is neither drawn nor
			// clickable when DisplayAgain is false.
			this._dontShowAgainCheckbox.Hidden = !this._navigationContext.DisplayAgain;
			this._dontShowAgainMessage.Hidden = !this._navigationContext.DisplayAgain;
			this._dontShowAgainButton.Hidden = !this._navigationContext.DisplayAgain;

			ContentView.AddSubview(this._container);

			ContentView.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(this._container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(this._container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(this._container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(this._container, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1, 0)
			});
		}


		protected override void BindContent()
		{
			// Every Localize result is kept in _subscriptionManager and disposed with the dialog.
			// Title, message and icon come from the view model, and the button and row texts use
			// fixed resource keys.
			this._subscriptionManager.Add(this.Localize(() => this.Title, this._navigationContext.DialogHeader));
			this._subscriptionManager.Add(this._message.Localize(this._navigationContext.Message));
			this._subscriptionManager.Add(this._messageImage.Localize(MessageType.Question.ToImageResourceString()));
			this._subscriptionManager.Add(this._yesButton.Localize("CommonTerms.Yes"));
			this._subscriptionManager.Add(this._noButton.Localize("CommonTerms.No"));
			this._subscriptionManager.Add(this._dontShowAgainMessage.Localize("CommonTerms.DisplayAgainMessage"));

			this._yesButton.Clicked += this.OnYesButtonActivated;
			this._noButton.Clicked += this.OnNoButtonActivated;

			// The checkbox starts in the state given by the view model, On when DisplayAgainAnswer
			// is true.
			if (this._navigationContext.DisplayAgainAnswer)
				this._dontShowAgainCheckbox.State = NSCellStateValue.On;
			else
				this._dontShowAgainCheckbox.State = NSCellStateValue.Off;

			// There are two handlers: one for clicks on the transparent row and one for clicks on
			// the checkbox itself. Each keeps DisplayAgainAnswer in step with the checkbox state.
			this._dontShowAgainButton.Activated += this.OnDontShowAgainCheckbox;
			this._dontShowAgainCheckbox.Activated += this.OnDontShowAgainCheckboxStateChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the theme and localization subscriptions only on explicit disposal,
				// before the base class cleans up.
				this._subscriptionManager.Dispose();
			}

			base.Dispose(disposing);
		}


		/// <summary>
		/// Acknowledging without an answer executes Cancel once. Later calls, or calls after Yes or
		/// No, do nothing because the flag is already set.
		/// </summary>
		protected override void OnAcknowledge()
		{
			if (!this._isClosingFlag)
			{
				this._isClosingFlag = true;
				this._navigationContext.Cancel.Execute(null);
			}
		}

		private void OnYesButtonActivated (object sender, EventArgs e)
		{
			// The command runs before the flag is set and Close is called, so the view model gets
			// the answer before the window goes away.
			this._navigationContext.Yes.Execute(null);
			this._isClosingFlag = true;
			this.Close();
		}

		private void OnNoButtonActivated (object sender, EventArgs e)
		{
			this._navigationContext.No.Execute(null);
			this._isClosingFlag = true;
			this.Close();
		}

		/// <summary>
		/// A row click does not change the checkbox, so this handler flips it by hand. Off becomes
		/// On with DisplayAgainAnswer true, and On becomes Off with it false. Any other state, such
		/// as Mixed, is left unchanged.
		/// </summary>
		private void OnDontShowAgainCheckbox(object sender, EventArgs e)
		{
			var stateValue = this._dontShowAgainCheckbox.State;

			if (stateValue == NSCellStateValue.Off)
			{
				this._navigationContext.DisplayAgainAnswer = true;
				this._dontShowAgainCheckbox.State = NSCellStateValue.On;
			}
			else
			{
				if (stateValue == NSCellStateValue.On)
				{
					this._navigationContext.DisplayAgainAnswer = false;
					this._dontShowAgainCheckbox.State = NSCellStateValue.Off;
				}
			}
		}

		/// <summary>
		/// By the time the checkbox fires, AppKit has already toggled its state, so this handler
		/// only copies it. On becomes true and Off becomes false, and any other state leaves
		/// DisplayAgainAnswer as it was.
		/// </summary>
		private void OnDontShowAgainCheckboxStateChanged(object sender, EventArgs e)
		{
			var stateValue = this._dontShowAgainCheckbox.State;

			if (stateValue == NSCellStateValue.Off)
			{
				this._navigationContext.DisplayAgainAnswer = false;
			}
			else
			{
				if (stateValue == NSCellStateValue.On)
				{
					this._navigationContext.DisplayAgainAnswer = true;
				}
			}
		}
	}
}
