/*
 * A collapsible AppKit view shows a caption and an editable pulse-time value between two stepper
 * buttons, all tied to a TriggerPulseTime1ViewModel. The constructor builds the subviews and Auto
 * Layout constraints first, then attaches bindings, then calls the view model's Invalidate, so
 * every binding exists before that call. Binding subscriptions and the range input are owned by
 * one CompositeDisposable, which Dispose releases together with the click handler.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
	public class TriggerPulseTimeView : CollapsibleView
	{
		/// <summary>
		/// Set once in the constructor and read by every binding; it supplies the pulse time, its
		/// range, availability and the step commands.
		/// </summary>
		private TriggerPulseTime1ViewModel viewModel;

		/// <summary>
		/// Transparent button that hosts the value input and is handed to the stepper as the
		/// control it surrounds.
		/// </summary>
		private NSButton valueButton;

		private ThemedTextField2 label;

		private StepperView stepper;

		private RangeInputView<TriggerPulseTime1ViewModel> valueInput;

		/// <summary>
		/// Owns the value input and every binding subscription, so one Dispose call tears them all
		/// down.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public TriggerPulseTimeView(TriggerPulseTime1ViewModel pulseTimeViewModel)
		{
			// Must be assigned before CreateViews, because the range input is constructed with
			// this instance.
			viewModel = pulseTimeViewModel;
			this.CreateViews();
			this.BindViews();
			viewModel.Invalidate();
		}

		private void CreateViews()
		{
			valueButton = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};
			AddSubview(valueButton);
			label = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Center,
				Font = AppFonts.SystemFontMedium
			};
			// The input reads and writes PulseTime and is limited by Range, both selected from the
			// view model passed here.
			valueInput = new RangeInputView<TriggerPulseTime1ViewModel>(viewModel, _vm => _vm.PulseTime, _vm => _vm.Range, 3, null)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				IsBordered = false,
				TextAlignment = NSTextAlignment.Center,
				IsPopupEnabled = false,
				IsEnabled = true,
				IsBezeled = false,
				HasBackground = false,
				TextFont = AppFonts.SystemFontMedium
			};
			// Adding the input here makes disposing this view also dispose the input.
			disposables.Add(valueInput);
			valueButton.AddSubview(valueInput);
			// Inequality constraints keep the input inside the button's edges while the two equal
			// constraints position it within the button.
			valueButton.AddConstraints(new NSLayoutConstraint[6]
			{
				NSLayoutConstraint.Create(valueInput, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, valueButton, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(valueInput, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, valueButton, NSLayoutAttribute.Left, 1f, 2f),
				NSLayoutConstraint.Create(valueInput, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, valueButton, NSLayoutAttribute.Right, 1f, ConstantTable.a(76)),
				NSLayoutConstraint.Create(valueInput, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, valueButton, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(valueInput, (NSLayoutAttribute)ConstantTable.a(13), NSLayoutRelation.Equal, valueButton, (NSLayoutAttribute)ConstantTable.a(13), 1f, 0f),
				NSLayoutConstraint.Create(valueInput, (NSLayoutAttribute)ConstantTable.a(14), NSLayoutRelation.Equal, valueButton, (NSLayoutAttribute)ConstantTable.a(14), 1f, 0f)
			});
			stepper = new ScrollButtons(valueButton, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = ConstantTable.a(20)
			};
			stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			AddSubview(label);
			AddSubview(stepper);
			// CollapsedConstraint pins the bottom to the view's own top, giving zero height;
			// ExpandedConstraint lets the stepper define the bottom.
			CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f);
			ExpandedConstraint = NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f);
			// Only ExpandedConstraint is installed here, so the view starts expanded.
			AddConstraints(new NSLayoutConstraint[8]
			{
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1f, 5f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(5)),
				ExpandedConstraint
			});
		}

		private void BindViews()
		{
			// The input's text follows PulseTime and is formatted as an engineering number.
			disposables.Add(CocoaLocalisationExtensions.Localize(valueInput, () => valueInput.Text, viewModel, new Expression<Func<object>>[1] { () => viewModel.PulseTime }, ValueConverters.FormatEngineeringNumber));
			// If the converter does not receive exactly one value, the label falls back to the
			// "CommonTerms.Empty" key; otherwise IsTwoAvailable picks the caption text.
			disposables.Add(CocoaLocalisationExtensions.Localize(label, () => label.StringValue, viewModel, new Expression<Func<object>>[1] { () => viewModel.IsTwoAvailable }, values => values.Length != 1 ? "CommonTerms.Empty" : TriggerLocalisations.PulseTimeLabelConverter(values[0])));
			// This subscription is not tracked by disposables, so Dispose removes it explicitly.
			valueButton.Activated += new EventHandler(valueButton_Activated);
			// The right button executes NextPulseTime and the left button executes
			// PreviousPulseTime.
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.RightButton, viewModel.NextPulseTime));
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.LeftButton, viewModel.PreviousPulseTime));
			// Both the stepper and the input are enabled only while IsAvailable is true.
			disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(stepper, () => stepper.IsEnabled, viewModel, () => viewModel.IsAvailable));
			disposables.Add(NSObjectBindingExtensions.AttachPropertyUp<bool>(valueInput, () => valueInput.IsEnabled, viewModel, () => viewModel.IsAvailable));
		}

		private void valueButton_Activated(object sender, EventArgs e)
		{
			// A click refreshes the input only when the value is available, matching the disabled
			// state set by the bindings.
			if (viewModel.IsAvailable)
			{
				valueInput.Refresh();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in BindViews.
				valueButton.Activated -= new EventHandler(valueButton_Activated);
				disposables.Dispose();
			}
			// The base class is called whether or not managed resources were released.
			base.Dispose(disposing);
		}
	}
}
