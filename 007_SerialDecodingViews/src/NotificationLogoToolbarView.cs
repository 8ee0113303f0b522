/*
 * A toolbar header that shows a logo image beside a small round notification button displaying the
 * view model's update count. The constructor builds and constrains both subviews, binds the
 * button's click to the view model's command and subscribes to changes of the button's visibility.
 * It keeps the width constraint in a field so the visibility handler can resize the button later.
 * All bindings, the localization subscription and both subviews go into one composite disposable
 * that is released on dispose.
 */
using System;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Toolbars;

namespace SerialDecodingViews
{
	public class NotificationLogoToolbarView : ResizableView
	{
		private readonly NotificationLogoToolbarViewModel viewModel;
		private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();
		private NSImageView imageView;
		private ThemedButton3 notificationButton;
		/// <summary>
		/// Both the button's height and its visible width; the corner radius is half of it, so a
		/// diameter of 16 gives a radius of 8 and a fully round 16x16 button.
		/// </summary>
		private float circleDiameter;
		private NSLayoutConstraint notificationButtonWidthConstraint;

		public NotificationLogoToolbarView(NotificationLogoToolbarViewModel viewModel) : base()
		{
			this.viewModel = viewModel;

			// Must be set before InitializeViews, which reads it for the corner radius and the
			// size constraints.
			circleDiameter = 16;
			TranslatesAutoresizingMaskIntoConstraints = false;
			InitializeViews();
			LocalizeLogo();
			// Runs only after the visibility subscription is attached in InitializeViews.
			viewModel.Invalidate();
		}

		private void LocalizeLogo()
		{
			disposables.Add(imageView.Localize("CommonTerms.Logo.Image"));
		}

		private void InitializeViews()
		{
			imageView = new NSImageView()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ImageScaling = NSImageScale.ProportionallyDown,
			};

			notificationButton = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				RoundedCornerRadius = (nfloat)(circleDiameter / 2),
				Font = NSFont.BoldSystemFontOfSize(AppFonts.SystemFontMedium.PointSize),
				TextTheme = ThemeArgs.VelbebexLeftToolbar_NotificationButton,
				BackgroundTheme = ThemeArgs.VelbebexLeftToolbar_NotificationTextAndBorder,
				BorderTheme = ThemeArgs.VelbebexLeftToolbar_NotificationButtonHighlighted,
				HighlightedBackgroundTheme = ThemeArgs.VelbebexLeftToolbar_NotificationTextAndBorder,
				HighlightedBorderTheme = ThemeArgs.VelbebexLeftToolbar_NotificationTextAndBorder
			};
			// Initial hidden state and title are copied here because the subscription below only
			// reacts to later changes.
			notificationButton.Hidden = (!viewModel.IsNotificationButtonVisible);
			notificationButton.Title = viewModel.NumberOfUpdates;
			disposables.Add(CommandBindingExtensions.BindCommand(notificationButton, viewModel.OnClick));
			disposables.Add(ViewModelBaseExtensions.AttachMethodUp(viewModel, () => viewModel.IsNotificationButtonVisible, OnButtonVisiblyChanged));
			disposables.Add(notificationButton);
			disposables.Add(imageView);
			// The image view gets a horizontal hugging priority of 750.
			imageView.SetContentHuggingPriorityForOrientation(750, NSLayoutConstraintOrientation.Horizontal);
			AddSubview(imageView);
			AddSubview(notificationButton);

			// Kept in a field so OnButtonVisiblyChanged can change its Constant: 16 when the
			// button is visible, 12 when it is hidden.
			notificationButtonWidthConstraint = NSLayoutConstraint.Create(
				notificationButton,
				NSLayoutAttribute.Width,
				NSLayoutRelation.Equal,
				1,
				viewModel.IsNotificationButtonVisible ? circleDiameter : 12);

			// The button sits at the bottom left. The image runs from the button's right edge to
			// the view's top, right and bottom edges, and is fixed at 150 points wide.
			AddConstraints(
				NSLayoutConstraint.Create(notificationButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(notificationButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(notificationButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, circleDiameter),
				notificationButtonWidthConstraint,
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, notificationButton, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 150)
			);
		}

		/// <summary>
		/// The bool argument is ignored; visibility and the count are both read back from the view
		/// model. The title is refreshed here too, so the count is updated only when this handler
		/// runs.
		/// </summary>
		private void OnButtonVisiblyChanged(bool obj)
		{
			var isVisible = viewModel.IsNotificationButtonVisible;
			var numberOfUpdates = viewModel.NumberOfUpdates;

			notificationButton.Hidden = !isVisible;
			notificationButtonWidthConstraint.Constant = isVisible ? circleDiameter : 12;
			notificationButton.Title = numberOfUpdates;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the bindings, the localization subscription and both subviews.
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
