#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable SA1310 // Field names should not contain underscore

using System;
using System.Globalization;
using System.Reactive.Disposables;
using CoreGraphics;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	/// <summary> The custom info button. </summary>
	public class LocalizedInfoPopover : ThemedButton3
	{
		/// <summary> The localization key. </summary>
		string _loc_key;

		/// <summary> The anchored popover view. </summary>
		NSPopover _anchored_popover;

		/// <summary> The anchored view controller. </summary>
		NSViewController _anchored_view_controller;

		/// <summary> The popover text. </summary>
		ThemedTextField2 _info_text;

		/// <summary> The localizer. </summary>
		readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

		/// <summary> The disposables. </summary>
		readonly CompositeDisposable _disposables = new CompositeDisposable();

		/// <summary> Initializes a new instance of the <see cref="LocalizedInfoPopover"/> class. </summary>
		/// <param name="localization_key">The localization key.</param>
		/// <param name="icon_name">The icon name.</param>
		public LocalizedInfoPopover(string localization_key, string icon_name)
			: base(new ThemedIconProvider2(icon_name, 0, 0))
		{
			// The popover and text field must exist before SetText writes into _info_text.
			this.UpdateHierarchy();
			this.SetupSubscriptions();
			// An empty key shows an empty string, because SetText falls back to the key itself
			// when no translation is found.
			this.SetText(localization_key);
		}

		/// <summary> Update the view hierarchy. </summary>
		void UpdateHierarchy()
		{
			// The button is fixed at 20 by 20 points and shows only a 16 by 16 icon; the title is
			// kept empty.
			this.BorderWidth = 2;
			this.RoundedCornerRadius = 10;
			this.BorderTheme = ThemeArgs.TranslucentDarkAccentedPrimarySolid;
			this.HighlightedBorderTheme = ThemeArgs.TranslucentDarkAccentedPrimarySolid;
			this.HighlightedBackgroundTheme = ThemeArgs.AccentedPrimary;
			this.BackgroundTheme = ThemeArgs.Shadow;
			this.HighlightedIconState = ThemedIconState.Accented;
			this.NormalIconState = ThemedIconState.Accented;

			this._info_text = new ThemedTextField2
			{
				Font = AppFonts.SystemFontSmall,
				PreferredMaxLayoutWidth = 300
			};

			this._disposables.Add(this._info_text);

			// With Transient behaviour the popover closes when the user clicks outside it.
			this._anchored_popover = new NSPopover
			{
				Animates = true,
				Behavior = NSPopoverBehavior.Transient
			};

			this._anchored_view_controller = new NSViewController();
			this._anchored_popover.ContentViewController = this._anchored_view_controller;
			// The text field is the whole popover content, so the popover size follows the
			// measured text.
			this._anchored_view_controller.View = this._info_text;

			this._disposables.Add(this._anchored_view_controller);

			this.ImageSize = new CGSize(16, 16);
			this.TranslatesAutoresizingMaskIntoConstraints = false;
			base.Title = "";

			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(
					this,
					NSLayoutAttribute.Width,
					NSLayoutRelation.Equal,
					1f,
					20f),
				NSLayoutConstraint.Create(
					this,
					NSLayoutAttribute.Height,
					NSLayoutRelation.Equal,
					1f,
					20f)
			});

			this._disposables.Add(this._anchored_popover);
		}

		/// <summary> Setup the observable subscriptions. </summary>
		void SetupSubscriptions()
		{
			this.Clicked += this.OnClick;

			this._disposables.Add(this._localizer
				.CultureChanged
				.Subscribe(this.OnCultureChanged));
		}

		/// <summary>
		/// Called when [click.]
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void OnClick(object sender, EventArgs e)
		{
			// The text is measured against a 300 by 400 box, matching PreferredMaxLayoutWidth. For
			// example, a 280 by 45 result gives a popover of 284 by 47.
			var cell = this._info_text.Cell;
			var rect = cell.DrawingRectForBounds(new CGRect(0.0, 0.0, 300, 400));
			var size = cell.CellSizeForBounds(rect);

			this._anchored_popover.Show(this.Bounds, this, NSRectEdge.MaxXEdge);
			// The content size is set after Show, and the padding of 4 and 2 points stops the edge
			// of the text from being clipped.
			this._anchored_popover.ContentSize = new CGSize(size.Width + 4, size.Height + 2);
		}

		/// <param name="state">The state.</param>
		public void SetText(string state)
		{
			// The key is kept so that a culture change can look up the text again.
			this._loc_key = state;

			var text = this._localizer.GetString(this._loc_key);
			this._info_text.StringValue = string.IsNullOrEmpty(text) ? this._loc_key : text;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="NSView" /> is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public override bool Enabled
		{
			get => base.Enabled;
			set
			{
				base.Enabled = value;
				// A disabled button is dimmed to 45 percent opacity as a visual cue.
				this.AlphaValue = value ? 1.0f : 0.45f;
			}
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		public override string Title
		{
			get => base.Title;
			// Writes are ignored so that outside code cannot place text over the icon.
			set { }
		}

		/// <summary>
		/// Clean up.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Clicked -= this.OnClick;
				// The popover is closed before its controller and content are disposed with the
				// collection.
				this._anchored_popover.Close();

				this._disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when [culture changed.]
		/// </summary>
		/// <param name="culture">The culture.</param>
		private void OnCultureChanged(CultureInfo culture)
		{
			this.SetText(this._loc_key);
		}
	}
}
