/*
 * An AppKit view for a lower boundary option: it shows a localized label above a stepper that
 * wraps a range input bound to the view model's boundary value and range. The constructor stores
 * the view model, builds the subviews and layout, wires the bindings, and then invalidates the
 * view model so the bound values refresh. The bindings and helper objects are collected in one
 * composite disposable, which is released when the view is disposed.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using System.Reactive.Disposables;
using Velbebex.Services.Definitions;
using System.Linq.Expressions;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
namespace SerialDecodingViews
{
	public class PhaseRulersLowerOptionView : NSView
	{
		#region Lifecycle

		public PhaseRulersLowerOptionView(PhaseRulersLowerOptionViewModel PropertiesVM)
		{
			viewModel = PropertiesVM;

			// This must run before SetupBindings, because the bindings use label, stepper and
			// rangeInput, which stay null until this call creates them.
			SetupConstraints();

			SetupBindings();

			((ViewModelBase)viewModel).Invalidate();
		}

		#endregion

		#region Methods

		private void SetupConstraints()
		{
			label = ControlFactory.MakeLabel(disposables, this, false);

			// The input reads its value from BoundaryValue and its limits from Range through these
			// selector lambdas.
			rangeInput = new RangeInputView<PhaseRulersLowerOptionViewModel>(viewModel, (_vm) => _vm.BoundaryValue, (_vm) => _vm.Range, 0, null)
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

			disposables.Add(rangeInput);

			// The container goes to the scroll buttons, and only the stepper is added as a
			// subview, so the input appears inside the stepper.
			var container = new ConstrainedContainerView(rangeInput);

			disposables.Add(container);

			var scrollButtons = new ScrollButtons(container, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = UpDownGroupDimensions.ButtonWidth,
			};
			scrollButtons.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
			stepper = scrollButtons;

			disposables.Add(stepper);

			stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			AddSubview(stepper);

			// This is a vertical stack at full width: a 17pt label at the top, then a 22pt stepper
			// 5pt below it and pinned to the bottom, so the view is 17 + 5 + 22 = 44pt tall.
			AddConstraints(new[]{
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 17.0f),

				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1.0f, 5.0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 22.0f)
			});
		}

		private void SetupBindings()
		{
			disposables.Add(label.Localize("Rulers.Lower"));

			// The left button runs Previous and the right button runs Next; both commands are
			// reached through the boundary option base type.
			disposables.Add(stepper.LeftButton.BindCommand<ThemeSettingsItem>(((PhaseRulersBoundaryOptionViewModelBase)viewModel).Previous));

			disposables.Add(stepper.RightButton.BindCommand<ThemeSettingsItem>(((PhaseRulersBoundaryOptionViewModelBase)viewModel).Next));

			// SetEnabled runs whenever IsEnabled changes.
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsEnabled, SetEnabled));

			// The input's text follows BoundaryValue and is formatted as an engineering number.
			disposables.Add(rangeInput.Localize(() => rangeInput.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.BoundaryValue }, ValueConverters.FormatEngineeringNumber));
		}

		private void SetEnabled(bool isEnabled)
		{
			stepper.IsEnabled = isEnabled;

			rangeInput.IsEnabled = isEnabled;
		}

		#endregion

		#region Properties

		readonly CompositeDisposable disposables = new CompositeDisposable();

		readonly PhaseRulersLowerOptionViewModel viewModel;

		ThemedTextField2 label;

		RangeInputView<PhaseRulersLowerOptionViewModel> rangeInput;

		StepperView stepper;

		#endregion

		#region Overrides

		/// <summary>
		/// The disposables are released only on an explicit dispose, not on the finalizer path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
