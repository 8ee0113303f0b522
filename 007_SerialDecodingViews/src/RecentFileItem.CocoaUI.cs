/*
 * Shows one recent file as a clickable tile, with the file's icon on the left and its name wrapped
 * in a text view on the right, coloured from the current theme and the button's on/off state. The
 * constructor builds the layer and subviews first, then hands view-model binding to the
 * synchronizer's main-thread invoke, then calls Invalidate on the view model. Binding observes
 * Icon and pushes the current name and icon once. A press turns the state on and a release turns
 * it back and runs LoadCommand. Theme and icon subscriptions share one CompositeDisposable that
 * Dispose releases.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using CoreGraphics;
using CoreAnimation;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class RecentFileItemButton : NSButton
	{
		private readonly RecentFileItemViewModel recentFileItemViewModel;

		/// <summary>
		/// Collects the theme and icon subscriptions; released only on the managed Dispose path.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		/// <summary>
		/// Used to move binding and theme-driven colour refreshes onto the main thread.
		/// </summary>
		private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer> ("VelbebexIoC.DefaultInstanceName");

		/// <summary>
		/// Applied to each new icon image; the image view's own width comes from its 183-point
		/// constraint.
		/// </summary>
		private readonly CGSize iconSize = new CGSize (80, 80);

		private readonly NSFont font = AppFonts.SystemFontSmall;

		private NSTextView textView;

		private NSImageView imageView;

		/// <summary>
		/// True from an accepted MouseDown until MouseUp, so hover toggles are ignored during a
		/// press and MouseUp only acts after a press.
		/// </summary>
		private bool disableToggle;

		private const ThemeArgs overlapBackgroundColor = ThemeArgs.SystemOverlapBackgroundColor;

		private const ThemeArgs windowBackgroundColor = ThemeArgs.WindowBackgroundColor;

		private const ThemeArgs shadowColor = ThemeArgs.ShadowColor;

		private const ThemeArgs textColor = ThemeArgs.WindowBackgroundColor;

		public RecentFileItemButton (RecentFileItemViewModel recentFileItemViewModel)
		{
			this.recentFileItemViewModel = recentFileItemViewModel;

			// Must run before binding because the change handlers write into textView and
			// imageView.
			Initialize ();
			ScheduleViewModelBinding ();
			recentFileItemViewModel.Invalidate ();
		}

		private void Initialize ()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			// Set before CreateLayer, which returns early when no layer exists.
			WantsLayer = true;
			CreateLayer ();
			Title = string.Empty;
			CreateContainerAndImageView ();
			CreateTextView ();
			// Colours the new tile right away instead of waiting for a theme event.
			UpdateColors (State == NSCellStateValue.On);
			disposables.Add (Theme.ThemeChanged.Subscribe (HandleThemeChanged));
		}

		private void CreateLayer()
		{
			if (Layer == null)
				return;
			Layer.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
			Layer.ShadowOffset = CGSize.Empty;
			Layer.ShadowOpacity = 0.5f;
			Layer.ShadowColor = NSColor.Clear.CGColor;
			Layer.BorderWidth = 0;
			Bordered = false;
		}

		private void CreateContainerAndImageView()
		{
			imageView = new NSImageView { TranslatesAutoresizingMaskIntoConstraints = false };
			AddSubview(imageView);
			AddConstraints(
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 10),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, -10),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 183));
		}

		private void CreateTextView ()
		{
			textView = new NSTextView
				{
					TranslatesAutoresizingMaskIntoConstraints = false,
					Editable = false,
					Font = font,
					DrawsBackground = false,
					Alignment = NSTextAlignment.Center,
					Selectable = false
				};
			var stringSize = ((NSString)recentFileItemViewModel.FileName)
				.StringSize (new NSStringAttributes { Font = font });
			// Estimates the wrapped height: name width plus 14, divided by the 183-point column
			// and rounded up, gives the line count, times line height, capped at six lines. For
			// width 400 and height 14: 414/183 ≈ 2.26, rounded to 3 lines, so 42, under the cap of
			// 84.
			var height = (nfloat)Math.Min (stringSize.Height * 6,
				Math.Ceiling ((stringSize.Width + 14) / 183) * stringSize.Height);
			// Matches the six-line cap used in the height estimate.
			textView.TextContainer.MaximumNumberOfLines = 6;
			textView.TextContainer.LineFragmentPadding = 0;
			AddSubview(textView);
			// Places the text directly after the image, inset 10 at top, bottom and trailing, at a
			// fixed width and the estimated height.
			AddConstraints(
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, -10),
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, -10),
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 183),
				NSLayoutConstraint.Create(textView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, height));
		}

		private void ScheduleViewModelBinding ()
		{
			synchronizer.InvokeOnMainThread (BindViewModel);
		}

		private void BindViewModel ()
		{
			// Only Icon is observed; the file name is read once here, so later name changes are
			// not shown.
			disposables.Add (recentFileItemViewModel.AttachMethodUp (() => recentFileItemViewModel.Icon, HandleIconChanged));
			HandleFileNameChanged (recentFileItemViewModel.FileName);
			HandleIconChanged (recentFileItemViewModel.Icon);
		}

		public override NSView HitTest (CoreGraphics.CGPoint aPoint)
		{
			// Returning the button for any point inside Frame keeps clicks over the text and image
			// on the button rather than its subviews.
			return !Enabled || !Frame.Contains (aPoint) ? null : this;
		}

		private void HandleIconChanged (IImage icon)
		{
			if (icon == null)
				return;
			// Builds the render target from the view model's current Icon and disposes it right
			// after MixColorsFromNative.
			using (var renderTarget = VelbebexIoC.Default.Resolve<IRenderTargetFactory> ("VelbebexIoC.DefaultInstanceName").FromImage (recentFileItemViewModel.Icon, new ScaleFactor ()))
				renderTarget.MixColorsFromNative (null);
			imageView.Image = recentFileItemViewModel.Icon.ToNSImage ();
			if (imageView.Image == null)
				return;
			imageView.Image.Size = iconSize;
		}

		private void HandleFileNameChanged (string fileName)
		{
			textView.Value = fileName;
			var paragraphStyle = new NSMutableParagraphStyle ();
			// Character wrapping lets names without spaces break inside the 183-point column; the
			// style is applied across the full text just set.
			paragraphStyle.LineBreakMode = NSLineBreakMode.CharWrapping;
			((NSMutableAttributedString)textView.TextStorage).AddAttribute (NSStringAttributeKey.ParagraphStyle, paragraphStyle, new NSRange (0, textView.TextStorage.Length));
		}

		private void HandleThemeChanged (Theme _)
		{
			// Colour updates go through the main-thread invoke.
			synchronizer.InvokeOnMainThread (RefreshColors);
		}

		private void RefreshColors ()
		{
			UpdateColors (State == NSCellStateValue.On);
		}

		private void UpdateColors (bool isOn)
		{
			// On uses the overlap colour as background with window-colour text; Off swaps the two
			// colours.
			if (isOn) {
				Layer.AnimateColor (ThemeArgs.SystemOverlapBackgroundColor.ToCGColor (), "backgroundColor", Theme.CurrentValues.AnimationTime);
			} else {
				Layer.AnimateColor (ThemeArgs.WindowBackgroundColor.ToCGColor (), "backgroundColor", Theme.CurrentValues.AnimationTime);
			}
			var textColor = isOn ? ThemeArgs.WindowBackgroundColor : ThemeArgs.SystemOverlapBackgroundColor;
			this.textView.TextColor = textColor.ToNSColor ();
		}

		public override void MouseDown (NSEvent theEvent)
		{
			// Ignores presses while disabled or while a press is already in progress.
			if (!Enabled || disableToggle)
				return;
			disableToggle = true;
			ToggleState (State != NSCellStateValue.On);
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			// Hover flips the highlight only when no press is active.
			if (!disableToggle)
				ToggleState (State != NSCellStateValue.On);
		}

		public override void MouseUp (NSEvent theEvent)
		{
			if (!disableToggle)
				return;
			disableToggle = false;
			// Reverses the press highlight, then runs LoadCommand with a null parameter.
			ToggleState (State != NSCellStateValue.On);
			recentFileItemViewModel.LoadCommand.Execute (null);
		}

		private void ToggleState (bool isOn)
		{
			var state = isOn ? NSCellStateValue.On : NSCellStateValue.Off;
			// Skips unchanged states, avoiding a repeated colour animation.
			if (state == State) return;
			State = state;
			UpdateColors (State == NSCellStateValue.On);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				disposables.Dispose ();
			base.Dispose (disposing);
		}
	}
}
