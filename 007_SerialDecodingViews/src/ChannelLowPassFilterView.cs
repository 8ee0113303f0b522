/*
 * Builds a macOS options panel for a channel low-pass filter: a title, an Off/On toggle, and a
 * threshold value shown inside a transparent button with a stepper beside it. The constructor
 * first creates the subviews and constraints, then binds them to the view model, and only after
 * that calls the view model's Invalidate. Toggle, command bindings and property subscriptions all
 * go into one CompositeDisposable, which Dispose releases along with the button's click handler.
 * Changes to Enabled and IsAvailable both lead to UpdateControls, which enables the value controls
 * only when both are true.
 */
using System;
using System.Linq.Expressions;
using Velbebex.MVVM.Base;
using Velbebex.Services;
using Velbebex.ViewModels.ChannelOptions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using AppKit;
using Velbebex.Common;
using Velbebex.Interop.MacOSX;

namespace SerialDecodingViews
{
	public class ChannelLowPassFilterView : NSView
	{
		/// <summary>
		/// Owns toggleView and every binding and subscription made in BindViews; disposed once,
		/// from Dispose(true).
		/// </summary>
		private readonly CompositeDisposable disposables;
		private readonly ChannelLowPassFilterOptionViewModel viewModel;

		private NSTextField titleField;
		private BoundView<ChannelLowPassFilterOptionViewModel> toggleView;
		private RangeInputView<ChannelLowPassFilterOptionViewModel> rangeInput;
		private NSButton rangeButton;
		private StepperView stepper;

		/// <summary>Initializes a new instance of the <see cref="T:SerialDecodingViews.ChannelLowPassFilterView" /> class.</summary>
		/// <param name="viewModel">The view model.</param>
		public ChannelLowPassFilterView(ChannelLowPassFilterOptionViewModel viewModel)
		{
			disposables = new CompositeDisposable();
			this.viewModel = viewModel;
			// Must run before BindViews, which dereferences every subview field; reversing the
			// order would throw a NullReferenceException.
			CreateViews();
			BindViews();
			this.viewModel.Invalidate();
		}

		private void CreateViews()
		{
			titleField = new ThemedTextField2
			{
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = AppFonts.SystemFontMedium
			};
			AddSubview(titleField);
			toggleView = new BoundView<ChannelLowPassFilterOptionViewModel>(viewModel, default(BindingMode), 3);
			// Registered here so disposing this view also disposes the toggle.
			disposables.Add(toggleView);
			AddSubview(toggleView);
			rangeButton = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Transparent = true
			};
			AddSubview(rangeButton);
			// Reads Threshold and Range through expressions and sits inside rangeButton, so a
			// click anywhere on the button reaches OnRangeButtonActivated.
			rangeInput = new RangeInputView<ChannelLowPassFilterOptionViewModel>(viewModel, vm => vm.Threshold, vm => vm.Range, 3, null);
			rangeInput.TranslatesAutoresizingMaskIntoConstraints = false;
			rangeInput.IsPopupEnabled = true;
			rangeInput.IsEnabled = true;
			rangeInput.TextFont = AppFonts.SystemFontMedium;
			rangeInput.HasBackground = false;
			rangeButton.AddSubview(rangeInput);
			// Top and bottom use inequalities, so the button may grow taller than the input, while
			// the centre constraints keep the input centred and the sides keep at least 2 points
			// of inset.
			rangeButton.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, rangeButton, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, rangeButton, NSLayoutAttribute.Left, 1f, 2f),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, rangeButton, NSLayoutAttribute.Right, 1f, -2f),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, rangeButton, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, rangeButton, NSLayoutAttribute.CenterX, 1f, 0f),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, rangeButton, NSLayoutAttribute.CenterY, 1f, 0f)
			});
			stepper = new ScrollButtons(rangeButton, true)
			{
				ButtonWidth = ConstantTable.GetInt32(20),
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			// RightButton is the increase button and LeftButton the decrease button, as
			// bound in BindViews.
			stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			AddSubview(stepper);
			TranslatesAutoresizingMaskIntoConstraints = false;
			// Stacks title, toggle and stepper from top to bottom with 5-point gaps, right-aligns
			// the stepper at a fixed height of 22, and sizes its width as a table-driven multiple
			// of the title's width.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
				NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(titleField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleField, NSLayoutAttribute.Bottom, 1f, 5f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
				NSLayoutConstraint.Create(toggleView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toggleView, NSLayoutAttribute.Bottom, 1f, 5f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, titleField, NSLayoutAttribute.Width, (nfloat)ConstantTable.GetSingle(27), 0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22f)
			});
		}

		private void BindViews()
		{
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.RightButton, viewModel.Increase));
			disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(stepper.LeftButton, viewModel.Decrease));
			// Both subscriptions pass the new value to their handler, which combines it with the
			// current value of the other property.
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.Enabled, OnEnabledChanged));
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, OnAvailabilityChanged));
			// Off is bound to Disabled and On to Enabled; the quoted strings are localization
			// keys, not display text.
			toggleView.Bind(viewModel.Off, vm => vm.Disabled, "CommonTerms.Off", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
			toggleView.Bind(viewModel.On, vm => vm.Enabled, "Toolbars.ChannelLowPassOptionEnabled", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;
			disposables.Add(titleField.Localize("Toolbars.ChannelLowPassOptionLabel"));
			// Reformats the input's text with the engineering-number converter whenever Threshold
			// changes.
			disposables.Add(rangeInput.Localize(() => rangeInput.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.Threshold }, ValueConverters.FormatEngineeringNumber));
			// A plain event handler is not tracked by disposables, so Dispose removes it
			// explicitly.
			rangeButton.Activated += OnRangeButtonActivated;
		}

		private void OnEnabledChanged(bool isEnabled)
		{
			UpdateControls(isEnabled, viewModel.IsAvailable);
		}

		private void OnAvailabilityChanged(bool isAvailable)
		{
			// Only availability changes the toggle's IsActive; an Enabled change leaves the toggle
			// usable so the filter can be switched back on.
			toggleView.IsActive = isAvailable;
			UpdateControls(viewModel.Enabled, isAvailable);
		}

		private void UpdateControls(bool isEnabled, bool isAvailable)
		{
			// For example, Enabled true and IsAvailable false gives false here, disabling both the
			// stepper and the input.
			stepper.IsEnabled = isEnabled && isAvailable;
			rangeInput.IsEnabled = isEnabled && isAvailable;
			// Step buttons are re-evaluated only while on; when off, their enabled flags keep
			// their last value and the stepper's IsEnabled flag carries the disabled state.
			if (isEnabled)
			{
				// CanExecute lets the view model disable one direction on its own, for example at
				// an end of the range, while the stepper as a whole stays enabled.
				stepper.RightButton.Enabled = viewModel.Increase.CanExecute(null);
				stepper.LeftButton.Enabled = viewModel.Decrease.CanExecute(null);
			}
		}

		private void OnRangeButtonActivated(object sender, EventArgs e)
		{
			// Uses the same condition as UpdateControls, so clicks while off or unavailable do
			// nothing.
			if (viewModel.IsAvailable && viewModel.Enabled)
			{
				rangeInput.Refresh();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Managed cleanup runs only on explicit disposal; on the finalizer path the handler
			// and disposables are left alone.
			if (disposing)
			{
				rangeButton.Activated -= OnRangeButtonActivated;
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
