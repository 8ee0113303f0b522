/*
 * Lays out a titled option row: a non-editable label showing the view model's Name sits on top,
 * and a container below it hosts one swappable content view that a subclass supplies through
 * SetDisplayedView. The label is 20 points tall, followed by a 5-point gap and a 22-point
 * container pinned to the bottom, so these constraints make the row 47 points tall. The base owns
 * and disposes the label, the container and whichever view is currently displayed.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
	public abstract class AdvancedOptionViewBase : NSView
	{
		/// <summary>
		/// Read only in the constructor for the label text; subclasses keep their own typed
		/// reference to the same object.
		/// </summary>
		readonly AdvancedOptionViewModelBase viewModel;
		/// <summary>
		/// Holds the label and the container so Dispose releases them together; the displayed view
		/// is tracked separately because it can be replaced.
		/// </summary>
		readonly CompositeDisposable disposables = new CompositeDisposable();
		ThemedTextField2 nameLabel;
		NSView contentContainer;
		NSView displayedView;

		protected AdvancedOptionViewBase(AdvancedOptionViewModelBase optionViewModel)
		{
			viewModel = optionViewModel;
			TranslatesAutoresizingMaskIntoConstraints = false;
			nameLabel = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium,
				StringValue = viewModel.Name
			};
			disposables.Add(nameLabel);
			contentContainer = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};
			disposables.Add(contentContainer);
			AddSubview(nameLabel);
			AddSubview(contentContainer);
			// The -5 on the label's bottom against the container's top leaves a 5-point gap, and
			// only the container is pinned to this view's bottom, so the label's top and the
			// container's bottom fix the overall height.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(
					nameLabel,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1,
					0),
				NSLayoutConstraint.Create(
					nameLabel,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(
					nameLabel,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, contentContainer, NSLayoutAttribute.Top, 1, -5),
				NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
				NSLayoutConstraint.Create(
					contentContainer,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(
					contentContainer,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(
					contentContainer,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0),
				NSLayoutConstraint.Create(
					contentContainer,
					NSLayoutAttribute.Height,
					NSLayoutRelation.Equal,
					1,
					22)
			});
		}

		public void SetDisplayedView(NSView view)
		{
			// Passing the view that is already shown does nothing, which keeps it from being
			// disposed and then re-added below.
			if (displayedView != null && view == displayedView) return;
			displayedView?.RemoveFromSuperview();
			// The replaced view is disposed here, so callers hand over ownership and must not
			// reuse a view after swapping it out.
			displayedView?.Dispose();
			displayedView = view;
			contentContainer.AddSubview(displayedView);
			// Right is LessThanOrEqual, so the content may be narrower than the container and
			// stays left-aligned; top and bottom are pinned, so it takes the container's 22-point
			// height.
			contentContainer.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(
					displayedView,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					contentContainer,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(
					displayedView,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					contentContainer,
					NSLayoutAttribute.Top,
					1,
					0),
				NSLayoutConstraint.Create(
					displayedView,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					contentContainer,
					NSLayoutAttribute.Bottom,
					1,
					0),
				NSLayoutConstraint.Create(
					displayedView,
					NSLayoutAttribute.Right,
					NSLayoutRelation.LessThanOrEqual,
					contentContainer,
					NSLayoutAttribute.Right,
					1,
					0)
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposables.Dispose();
				// displayedView is not in disposables because it changes over time, so it is
				// released here.
				displayedView?.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
