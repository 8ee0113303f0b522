/*
 * Shows a trigger time delay setting as a centred label above a stepper, with an editable range
 * input between the stepper's two buttons. The constructor builds the controls, wires them to the
 * view model, then calls Invalidate on the view model. The view hides itself when the trigger type
 * is None. The stepper, the input and the label are enabled only while the view model's
 * IsAvailable is true. The range input and every binding are collected in one CompositeDisposable,
 * which is released when the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
	public class TriggerTimeDelayView2 : NSView
	{
		private readonly TriggerTimeDelayViewModel viewModel;
		private RangeInputView<TriggerTimeDelayViewModel> valueControl;
		private ThemedTextField2 label;
		private StepperView stepper;
		/// <summary>
		/// Owns the range input and every binding subscription, so disposing this one object
		/// detaches them all.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public TriggerTimeDelayView2(TriggerTimeDelayViewModel viewModel)
		{
			this.viewModel = viewModel;
			// Must run before SetUpBindings, because the bindings read the label, valueControl and
			// stepper fields that this call assigns.
			SetUpControls();
			SetUpBindings();
			viewModel.Invalidate();
		}

		private void SetUpControls()
		{
			label = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Bordered = false,
				Alignment = NSTextAlignment.Center,
				Editable = false,
				Enabled = false,
				Bezeled = false,
				DrawsBackground = false,
				UsesSingleLineMode = true,
				Font = AppFonts.SystemFontMedium
			};
			AddSubview(label);

			// The input reads and writes TimeDelay and takes its limits from Range.
			valueControl = new RangeInputView<TriggerTimeDelayViewModel>(viewModel, _vm => _vm.TimeDelay, _vm => _vm.Range, 3, null)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				IsBordered = false,
				TextAlignment = NSTextAlignment.Center,
				IsPopupEnabled = true,
				IsEnabled = true,
				IsBezeled = false,
				HasBackground = false,
				TextFont = AppFonts.SystemFontMedium
			};
			disposables.Add(valueControl);

			// The container keeps the input centred between the stepper buttons. Its edge
			// constraints are only inequalities, so the input can be smaller than the container
			// without being stretched.
			var container = new NSView();
			container.AddSubview(valueControl);
			container.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, container, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, container, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(valueControl, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1, 0)
			});

			stepper = new ScrollButtons(container, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = 20
			};
			stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			AddSubview(stepper);

			// Only direct subviews are covered here, which are the label and the stepper.
			// valueControl sits inside the container and already has the flag set.
			foreach (NSView subview in Subviews)
			{
				subview.TranslatesAutoresizingMaskIntoConstraints = false;
			}

			// The label is pinned top-left and may be narrower than the view. The stepper sits 5
			// points below it, spans the full width and is fixed at 22 points high, so the view's
			// height is the label height plus 27.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
			});
		}

		private void SetUpBindings()
		{
			disposables.Add(this.AttachMethodUp(viewModel, () => viewModel.TriggerType, OnTriggerTypeChanged));
			disposables.Add(label.Localize("Triggers.TriggerDelay"));
			// The input's text is rebuilt whenever TimeDelay changes, formatted by the
			// engineering-number converter.
			disposables.Add(valueControl.Localize(() => valueControl.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.TimeDelay }, ValueConverters.FormatEngineeringNumber));
			// The right button steps to the next delay and the left button to the previous one.
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.RightButton, viewModel.NextTimeDelay));
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.LeftButton, viewModel.PreviousTimeDelay));
			disposables.Add(stepper.AttachPropertyUp(() => stepper.IsEnabled, viewModel, () => viewModel.IsAvailable));
			disposables.Add(valueControl.AttachPropertyUp(() => valueControl.IsEnabled, viewModel, () => viewModel.IsAvailable));
			disposables.Add(label.AttachPropertyUp(() => label.Enabled, viewModel, () => viewModel.IsAvailable));
		}

		private void OnTriggerTypeChanged(TriggerType triggerType)
		{
			// Any trigger type other than None makes the view visible again.
			Hidden = triggerType == TriggerType.None;
		}

		protected override void Dispose(bool disposing)
		{
			// Subscriptions are released only on the managed disposing path, but the base Dispose
			// always runs.
			if (disposing) disposables.Dispose();

			base.Dispose(disposing);
		}
	}
}
