/*
 * Builds a small panel for a timebase streaming-transition setting. The top is a header row with a
 * localized label and an info button. Below it sits a stepper whose two buttons run the view
 * model's Decrease and Increase commands, around a centred read-only text field that shows the
 * formatted SelectedValue. The constructor creates and lays out every subview with Auto Layout.
 * InitialiseLocalisation then registers each binding in one CompositeDisposable and calls
 * Invalidate on the view model. Dispose releases that CompositeDisposable, so the bindings live
 * exactly as long as the view.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.ViewModels.Timebase;
using static Velbebex.MVVM.Cocoa.CocoaLocalisationExtensions;

namespace SerialDecodingViews
{
	[SuppressMessage("ReSharper", "NotAccessedField.Local")]
	public class StreamTransitionView : NSView
	{
		private readonly ThemedTextField2 _sampleModeLabel;
		private InfoPopoverButton _sampleModeToolTipButton;
		private readonly ThemedTextField2 _sampleModeTextField;
		private readonly ScrollButtons _sampleModeStepper;

		private readonly TimebaseStreamingTransitionViewModel _viewModel;

		/// <summary>
		/// Collects every binding made in InitialiseLocalisation. It is disposed only in
		/// Dispose(true), which ends the label localization, both command bindings and the value
		/// display together.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public StreamTransitionView(TimebaseStreamingTransitionViewModel viewModel)
		{
			_viewModel = viewModel;

			// Header label: its height is fixed at 19 and it is pinned only to the left and bottom
			// of the header row, so when the info button is taller than 19 the label sits on the
			// row's bottom edge.
			_sampleModeLabel = new ThemedTextField2
			{
				PlaceholderString = "Stream Transition",
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left
			};

			_sampleModeToolTipButton = new InfoPopoverButton("StreamTransition", "IconsImages.General_InfoButton_alpha_40x40")
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			_sampleModeToolTipButton.SetText(viewModel.SampleModeToolTipId);

			var view = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};

			view.AddSubview(_sampleModeLabel);

			view.AddSubview(_sampleModeToolTipButton);

			// The header row has no height constraint of its own. The info button is pinned to
			// both its top and bottom, so the row takes the button's height, and the button sits
			// 10 points right of the label's trailing edge.
			view.AddConstraints(
				NSLayoutConstraint.Create(_sampleModeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view,
					NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_sampleModeLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view,
					NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_sampleModeLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
				NSLayoutConstraint.Create(_sampleModeToolTipButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
					_sampleModeLabel, NSLayoutAttribute.Right, 1, 10),
				NSLayoutConstraint.Create(_sampleModeToolTipButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view,
					NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_sampleModeToolTipButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
					view, NSLayoutAttribute.Bottom, 1, 0)
			);

			_sampleModeTextField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Center
			};

			// wrapperView55 is pinned to the text field on all four sides, so it is exactly the
			// field's size. wrapperView99 then centres it in both axes, which keeps the value
			// centred whatever width its text takes.
			var wrapperView55 = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};

			wrapperView55.AddSubview(_sampleModeTextField);

			wrapperView55.AddConstraints(
				NSLayoutConstraint.Create(_sampleModeTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
					wrapperView55, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_sampleModeTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
					wrapperView55, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_sampleModeTextField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
					wrapperView55, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_sampleModeTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
					wrapperView55, NSLayoutAttribute.Right, 1, 0)
			);

			var wrapperView99 = new NSView();

			wrapperView99.AddSubview(wrapperView55);

			wrapperView99.AddConstraints(
				NSLayoutConstraint.Create(wrapperView55, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal,
					wrapperView99, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(wrapperView55, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
					wrapperView99, NSLayoutAttribute.CenterY, 1, 0)
			);

			// The stepper is built around wrapperView99 with 20-point buttons. The square bezel
			// style is applied to both buttons after construction.
			_sampleModeStepper = new ScrollButtons(wrapperView99, true)
			{
				ButtonWidth = 20,
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			_sampleModeStepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;

			_sampleModeStepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			AddSubview(view);

			AddSubview(_sampleModeStepper);

			// Vertical chain: 10 points above the header row, 5 between it and the stepper, and 10
			// below the stepper, which is fixed at 100 by 22. With a 20-point info button, for
			// example, the panel's height is 10 + 20 + 5 + 22 + 10 = 67. Both rows start 9 points
			// from the left edge, and only the header row is pinned to the right.
			AddConstraints(
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Top, 1, 10),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Left, 1, 9),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_sampleModeStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view,
					NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(_sampleModeStepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Bottom, 1, -10),
				NSLayoutConstraint.Create(_sampleModeStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
					NSLayoutAttribute.Left, 1, 9),
				NSLayoutConstraint.Create(_sampleModeStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1,
					22),
				NSLayoutConstraint.Create(_sampleModeStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1,
					100)
			);

			// Runs last, because the bindings use the label, text field and stepper buttons
			// created above.
			InitialiseLocalisation();
		}

		private void InitialiseLocalisation()
		{
			_disposables.Add(_sampleModeLabel.Localize("CommonTerms.StreamingTransition"));

			_disposables.Add(
				CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_sampleModeStepper.LeftButton,
					_viewModel.Decrease));

			_disposables.Add(
				CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_sampleModeStepper.RightButton,
					_viewModel.Increase));

			// Ties the text field's StringValue to SelectedValue through FormatEngineeringNumber,
			// with the view model passed as the object whose SelectedValue is watched.
			_disposables.Add(_sampleModeTextField.Localize(() => _sampleModeTextField.StringValue, _viewModel,
				new Expression<Func<object>>[] {() => _viewModel.SelectedValue},
				ValueConverters.FormatEngineeringNumber));

			// Called only after every binding is in place.
			_viewModel.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			// Bindings are released only on explicit disposal, before the base class tears the
			// view down.
			if (disposing) _disposables.Dispose();
			base.Dispose(disposing);
		}
	}
}
