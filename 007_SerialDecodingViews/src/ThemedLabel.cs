/*
 * Shows a fixed title in a non-editable, centered text field inside a layer-backed container with
 * a rounded, colored border that fills the label. The constructor must build the hierarchy before
 * adding constraints, since the constraints reference both subviews. A theme-change subscription
 * re-applies the border color on the main thread, because the layer keeps a converted color value
 * rather than a theme reference. Disposal ends that subscription and disposes the text field.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable SA1310 // Field names should not contain underscore

using System;
using System.Reactive.Disposables;

using AppKit;
using Foundation;

using Velbebex.MVVM;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Velbebex.MVVM.Resources;

namespace SerialDecodingViews
{
	/// <seealso cref="NSView" />
	public class ThemedLabel : NSView
	{
		/// <summary>
		/// The title and border color.
		/// </summary>
		const ThemeArgs label_color = ThemeArgs.PrimaryLabel;

		readonly string _title;

		ThemedTextField2 _titleField;

		NSView _view;

		readonly CompositeDisposable _disposables = new CompositeDisposable();

		readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

		/// <summary>
		/// Initializes a new instance of the <see cref="ThemedLabel" /> class.
		/// </summary>
		/// <param name="title">The title.</param>
		public ThemedLabel(string title)
		{
			// Stored before UpdateHierarchy runs, because the text field initializer reads it into
			// StringValue.
			this._title = title;

			this.UpdateHierarchy();
			// Must follow UpdateHierarchy; otherwise _view and _titleField would still be null
			// when the constraints are created.
			this.UpdateConstraints();

			// Kept in _disposables so Dispose ends the subscription.
			this._disposables.Add(Theme.ThemeChanged.Subscribe(this.OnThemeChanged));
		}

		void UpdateHierarchy()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;

			this._titleField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				TextTheme = label_color,
				Font = NSFont.SystemFontOfSize(14d),
				Alignment = NSTextAlignment.Center,
				StringValue = this._title
			};

			this._disposables.Add(this._titleField);

			this._view = new NSView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				WantsLayer = true
			};

			// Layer exists here because WantsLayer was set to true in the initializer above.
			this._view.Layer.CornerRadius = IndicatorStyle.CornerRadius;

			this._view.Layer.BorderWidth = 2.0f;
			// Converted only once; HandleNotification converts again after each theme change.
			this._view.Layer.BorderColor = ThemeColorExtensions.ToCGColor(label_color);

			this._view.AddSubview(this._titleField);

			this.AddSubview(this._view);
		}

		void UpdateConstraints()
		{
			// The container fills this label on all four edges; the label's height is at least 32
			// points, with no upper bound.
			this.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(
					this._view,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1.0f,
					0.0f),
				NSLayoutConstraint.Create(
					this._view,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1.0f,
					0.0f),
				NSLayoutConstraint.Create(
					this._view,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1.0f,
					0.0f),
				NSLayoutConstraint.Create(
					this._view,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1.0f,
					0.0f),
				NSLayoutConstraint.Create(
					this,
					NSLayoutAttribute.Height,
					NSLayoutRelation.GreaterThanOrEqual,
					1.0f,
					32.0f)
			});

			// The title is centered vertically and inset by LeadingInset on both sides; no top or
			// bottom constraint is set, so its height comes from its content.
			this._view.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(
					this._titleField,
					NSLayoutAttribute.CenterY,
					NSLayoutRelation.Equal,
					this._view,
					NSLayoutAttribute.CenterY,
					1.0f,
					0.0f),
				NSLayoutConstraint.Create(
					this._titleField,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this._view,
					NSLayoutAttribute.Left,
					1.0f,
					SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create(
					this._titleField,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this._view,
					NSLayoutAttribute.Right,
					1.0f,
					-SpacingMetrics.LeadingInset)
			});
		}

		/// <param name="theme">The theme.</param>
		void OnThemeChanged(Theme theme)
		{
			// The layer update is marshalled onto the main thread through the synchronizer,
			// whatever thread raised the change.
			this._synchronizer.InvokeOnMainThread(this.HandleNotification);
		}

		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) { this._disposables?.Dispose(); }

			base.Dispose(disposing);
		}

		void HandleNotification()
		{
			this._view.Layer.BorderColor = ThemeColorExtensions.ToCGColor(label_color);
		}
	}
}
