/*
 * Builds a caption and a bordered single-line text field, and keeps the field and
 * ChannelNameViewModel.Name in step in both directions. InitializeControls creates and constrains
 * the views, and InitializeBindings then hooks EditingEnded and subscribes to Name. Each direction
 * compares the values before writing, so an echoed update stops at the equality check. Subviews
 * and subscriptions share one CompositeDisposable, which is released in Dispose(true).
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions;

namespace SerialDecodingViews
{
	/// <summary>
	/// Panel where the user names a channel: a caption over a text box. The name typed is given
	/// to the view model when editing ends; a name the model does not take is replaced by the
	/// channel's name.
	/// </summary>
	public class ChannelNameView : NSView
	{
		private readonly ChannelNameViewModel channelNameViewModel;
		private ThemedTextField2 lblName;
		private ThemedTextField2 edtName;
		private ThemedView containerView;
		/// <summary>
		/// Holds the subviews, the caption's localization token and the Name subscription.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public ChannelNameView(ChannelNameViewModel channelNameViewModel)
		{
			this.channelNameViewModel = channelNameViewModel;

			// Controls must exist before the bindings, because InitializeBindings uses lblName and
			// edtName.
			InitializeControls();
			InitializeBindings();
			// Runs after the subscription is attached so the current name reaches the box.
			channelNameViewModel.Invalidate();
		}

		void InitializeControls()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;

			// The container draws the 1-point border and the background around the field, which
			// draws no background itself.
			containerView = new ThemedView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundTheme = ThemeArgs.All,
				BorderTheme = ThemeArgs.PanelAComponent,
				BorderWidth = 1
			};

			lblName = new ThemedTextField2()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium
			};

			edtName = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Editable = true,
				Selectable = true,
				TextTheme = ThemeArgs.DefaultEditable,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium,
				FocusRingType = NSFocusRingType.None,
				AllowsEditingTextAttributes = false,
				MaximumNumberOfLines = 1,
				UsesSingleLineMode = true
			};

			disposables.Add(containerView);
			disposables.Add(edtName);
			disposables.Add(lblName);

			AddSubview(lblName);
			containerView.AddSubview(edtName);
			((NSTextFieldCell)edtName.Cell).Scrollable = true;
			AddSubview(containerView);

			// The literal 0 relation is NSLayoutRelation.Equal. The caption hugs the top left and
			// may be narrower than the view. The container sits 5 points below the caption, spans
			// the width, ends at the bottom and is 20 points high, so the view is 25 points taller
			// than the caption.
			AddConstraints(new[] {
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Top, 0, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Left, 0, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(lblName, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Top, 0, lblName, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Left, 0, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Right, 0, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Bottom, 0, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Height, 0, 1, 20)
			});

			// Inset 3 points on each side and centred vertically, so the field's height comes from
			// its own content.
			containerView.AddConstraints(new[] {
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.Left, 0, containerView, NSLayoutAttribute.Left, 1, 3),
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.Right, 0, containerView, NSLayoutAttribute.Right, 1, -3),
				NSLayoutConstraint.Create(edtName, NSLayoutAttribute.CenterY, 0, containerView, NSLayoutAttribute.CenterY, 1, 0)
			});
		}

		void InitializeBindings()
		{
			disposables.Add(lblName.Localize("CommonTerms.Name"));

			// Detached by hand in Dispose, not through the disposable set.
			edtName.EditingEnded += NameEditingEnded;

			// The returned token is kept so that disposal ends the Name subscription.
			disposables.Add(channelNameViewModel.AttachMethodUp(() => channelNameViewModel.Name, OnNameChanged));
		}

		void NameEditingEnded(object sender, EventArgs e)
		{
			// Writes only when the text differs, so ending an edit with no change raises no
			// property change.
			if (channelNameViewModel.Name != edtName.StringValue)
				channelNameViewModel.Name = edtName.StringValue;
		}

		void OnNameChanged(string name)
		{
			// Skips rewriting identical text, such as the echo of a name just typed. A null name
			// shows as empty.
			if (edtName.StringValue != name)
				edtName.StringValue = name ?? string.Empty;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removed before the set is disposed, while edtName is still alive.
				edtName.EditingEnded -= NameEditingEnded;
				disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
