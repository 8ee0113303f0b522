/*
 * Shows a modal message window driven by a MessageViewModel, with a localized title, a formatted
 * message, an icon chosen by message type and an OK button. The constructor builds the Auto Layout
 * views, then lets the base class bind its finished state and invalidates the view model.
 * BindContent links view-model properties to the title, text and icon through disposable
 * subscriptions kept in one CompositeDisposable. The OK button, OnAcknowledge and a true
 * MessageDismissed all lead to Dismiss, which marks the model dismissed and closes the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
	public class MessageDialogWindow : ModalMessageWindowBase
	{
		private readonly MessageViewModel viewModel;
		/// <summary>
		/// Set only in Dispose, so that a late MessageType change reaching UpdateIcon is ignored
		/// instead of touching a disposed image view.
		/// </summary>
		private bool isDisposed;
		private const NSWindowStyle WindowStyle = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;
		private ThemedTextField2 messageTextField;
		private ThemedButton3 okButton;
		private NSImageView iconImageView;
		/// <summary>
		/// Held apart from the composite because Dismiss releases it early, before writing
		/// MessageDismissed.
		/// </summary>
		private IDisposable dismissedSubscription;
		/// <summary>
		/// Owns the localization, icon and theme subscriptions made in BindContent, all released
		/// together in Dispose.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
		
		public MessageDialogWindow(MessageViewModel viewModel) : base(viewModel, new CGRect(12, 12, 70, 73))
		{
			this.viewModel = viewModel;
			// The controls must exist before the base binds state or the model raises changes,
			// since every binding writes to them.
			this.BuildLayout();
			base.BindFinishedState();
			this.viewModel.Invalidate();
		}

		/// <summary>
		/// Lays out a vertical chain of top inset 24, message, gap 10, 22-point button and bottom
		/// inset 24, so the content height is the text height plus 80. The 50 by 50 icon sits 10
		/// points from the left, vertically centred on the text.
		/// </summary>
		private void BuildLayout()
		{
			this.TitlebarAppearsTransparent = true;
			this.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Default);
			this.ContentView = new NSView
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this.messageTextField = new ThemedTextField2
			{
				Alignment = NSTextAlignment.Center,
				Highlighted = false,
				Editable = false,
				DrawsBackground = false,
				Bordered = false,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this.iconImageView = new NSImageView
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this.okButton = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			this.ContentView.AddSubview(this.messageTextField);
			this.ContentView.AddSubview(this.okButton);
			this.ContentView.AddSubview(this.iconImageView);
			// The text is both centred and placed 5 points right of the icon, so a wider message
			// pushes the icon further from the centre line.
			this.ContentView.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this.ContentView, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, null, NSLayoutAttribute.NoAttribute, 1f, 60f),
				NSLayoutConstraint.Create(this.iconImageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Left, 1f, 10f),
				NSLayoutConstraint.Create(this.iconImageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.messageTextField, NSLayoutAttribute.CenterY, 1f, 0f),
				NSLayoutConstraint.Create(this.iconImageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 50f),
				NSLayoutConstraint.Create(this.iconImageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 50f),
				NSLayoutConstraint.Create(this.messageTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Top, 1f, 24f),
				NSLayoutConstraint.Create(this.messageTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.iconImageView, NSLayoutAttribute.Right, 1f, 5f),
				NSLayoutConstraint.Create(this.messageTextField, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.CenterX, 1f, 0f),
				NSLayoutConstraint.Create(this.okButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.messageTextField, NSLayoutAttribute.Bottom, 1f, 10f),
				NSLayoutConstraint.Create(this.okButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.CenterX, 1f, 0f),
				NSLayoutConstraint.Create(this.okButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.ContentView, NSLayoutAttribute.Bottom, 1f, -24f),
				NSLayoutConstraint.Create(this.okButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 70f),
				NSLayoutConstraint.Create(this.okButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22f)
			});
		}
		
		protected override void BindContent()
		{
			this.dismissedSubscription = this.viewModel.AttachMethodUp<MessageViewModel, bool>(() => this.viewModel.MessageDismissed, this.Dismiss);
			// The message depends on both MessageText and Arg1, so a change to either formats it
			// again through FormatMessageText.
			this.disposables.Add(CocoaLocalisationExtensions.Localize(this.messageTextField, () => this.messageTextField.StringValue, this.viewModel, new Expression<Func<object>>[]
			{
				() => this.viewModel.MessageText,
				() => this.viewModel.Arg1
			}, new Func<object[], string>(this.FormatMessageText)));
			this.disposables.Add(CocoaLocalisationExtensions.Localize(this, () => this.Title, this.viewModel, new Expression<Func<object>>[]
			{
				() => this.viewModel.MessageType
			}, new Func<object[], string>(MessageDialogWindow.GetTitleResource)));
			this.disposables.Add(this.viewModel.AttachMethodUp<MessageViewModel, MessageType>(() => this.viewModel.MessageType, this.UpdateIcon));
			this.okButton.Clicked += this.OkButton_Clicked;
			this.disposables.Add(this.okButton.Localize("CommonTerms.OK"));
			this.disposables.Add(Theme.ThemeChanged.Subscribe(this.OnThemeChanged));
		}

		private void OkButton_Clicked(object sender, EventArgs e)
		{
			this.Dismiss(true);
		}

		/// <summary>
		/// A missing, null or non-MessageType first value gives the empty-title key rather than an
		/// exception.
		/// </summary>
		private static string GetTitleResource(object[] values)
		{
			object obj = values.FirstOrDefault<object>();
			if (!(obj is MessageType))
			{
				return "CommonTerms.Empty";
			}
			return ((MessageType)obj).ToResourceString();
		}
		
		/// <summary>
		/// Falls back to the red error circle key when no message type is given.
		/// </summary>
		private static string GetImageResource(object[] values)
		{
			object obj = values.FirstOrDefault<object>();
			if (!(obj is MessageType))
			{
				return "CommonTerms.RedErrorCircle";
			}
			return ((MessageType)obj).ToImageResourceString();
		}
		
		/// <summary>
		/// Expects the resource key first and its single argument second. A key with a null
		/// argument is returned raw behind the "{CommonTerms.Empty}" prefix. Otherwise the key is
		/// looked up and formatted: with key "Msg.PortFailed", a resource text of "Port {0} failed"
		/// and argument "COM3", the result is "{}Port COM3 failed".
		/// </summary>
		private string FormatMessageText(object[] values)
		{
			if (values == null || values.Length == 0 || values.Length > 2)
			{
				throw new ArgumentException("Resource string not provided. ");
			}
			string text = values[0] as string;
			if (text != null && values[1] == null)
			{
				return "{CommonTerms.Empty}" + values[0];
			}
			if (!(values[0] is string))
			{
				throw new ArgumentException("Type of parameters are not strings. ");
			}
			if (values.Length > 1 && !(values[1] is string))
			{
				throw new ArgumentException("Type of parameters are not strings. ");
			}
			string @object = this.localizer.GetObject(values[0].ToString()).ToString();
			return "{}" + string.Format(@object, values[1]);
		}
		
		private void Dismiss(bool close)
		{
			// A false argument, such as a MessageDismissed value of false, leaves the window open.
			if (close)
			{
				// Released first, so that setting MessageDismissed below does not feed back into
				// Dismiss through this subscription.
				IDisposable disposable = this.dismissedSubscription;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				this.viewModel.MessageDismissed = true;
				base.Close();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.isDisposed = true;
				// The handler is attached directly to the button, so it is detached by hand rather
				// than through the composite.
				this.okButton.Clicked -= this.OkButton_Clicked;
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnAcknowledge()
		{
			this.Dismiss(true);
		}
		
		private void UpdateIcon(MessageType messageType)
		{
			if (this.isDisposed)
			{
				return;
			}
			// The image resource is expected as raw bytes. Any other object, or a missing one,
			// leaves the current icon in place.
			byte[] imageData = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName").GetObject(MessageDialogWindow.GetImageResource(new object[]
			{
				messageType
			})) as byte[];
			if (imageData == null)
			{
				return;
			}
			NSImage nsimage = NSImage.FromStream(new MemoryStream(imageData));
			this.iconImageView.Image = nsimage;
		}
		
		private void OnThemeChanged(Theme theme)
		{
			// Theme changes can arrive on any thread, while window properties must be set on the
			// main thread.
			ModalMessageWindowBase.Synchronizer.InvokeOnMainThread(this.ApplyBackgroundColor);
		}

		private void ApplyBackgroundColor()
		{
			this.BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.Default);
		}
	}
}
