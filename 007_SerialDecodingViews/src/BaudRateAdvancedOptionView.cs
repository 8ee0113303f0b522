/*
 * Shows a baud-rate option as a value field between previous and next step buttons. Configure
 * builds a transparent button around a RangeInputView over the view model's CurrentValue and
 * Range, wraps it in ScrollButtons and hands that to the base as the displayed view. Bind then
 * formats the value text, wires the step buttons to the Previous and Next commands and refreshes
 * the field when the button is activated. Configure must run before Bind, because Bind uses the
 * controls that Configure creates, and the base constructor has already built the container that
 * SetDisplayedView fills.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace SerialDecodingViews
{
	public class BaudRateAdvancedOptionView : AdvancedOptionViewBase
	{
		/// <summary>
		/// Typed reference to the same view model passed to the base, needed for the baud-rate
		/// members.
		/// </summary>
		readonly BaudRateAdvancedOptionViewModel viewModel;
		/// <summary>
		/// Separate from the base's set and holds the range input and the bindings; scrollButtons
		/// is left out because the base disposes it as its displayed view.
		/// </summary>
		readonly CompositeDisposable disposables = new CompositeDisposable();
		NSButton button;
		RangeInputView<BaudRateAdvancedOptionViewModel> rangeInput;
		ScrollButtons scrollButtons;

		public BaudRateAdvancedOptionView(BaudRateAdvancedOptionViewModel optionViewModel) : base(optionViewModel)
		{
			viewModel = optionViewModel;
			Configure();
			Bind();
		}

		void Configure()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			button = new NSButton {TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true};
			rangeInput = new RangeInputView<BaudRateAdvancedOptionViewModel>(
				viewModel,
				(_vm => _vm.CurrentValue),
				(_vm => _vm.Range),
				3,
				viewModel.PredefinedValues)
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
			disposables.Add(rangeInput);
			button.AddSubview(rangeInput);
			// The 2-point side insets and the centring keep the field inside the button while
			// letting it be narrower than the button.
			button.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(
					rangeInput,
					NSLayoutAttribute.Top,
					NSLayoutRelation.GreaterThanOrEqual,
					button,
					NSLayoutAttribute.Top,
					1,
					0),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, button, NSLayoutAttribute.Left, 1, 2),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, button, NSLayoutAttribute.Right, 1, -2),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, button, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(rangeInput, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, button, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(
					rangeInput,
					NSLayoutAttribute.CenterY,
					NSLayoutRelation.Equal,
					button,
					NSLayoutAttribute.CenterY,
					1,
					0)
			});
			// 12-point step buttons flank the wrapped button.
			scrollButtons = new ScrollButtons(button, true) { TranslatesAutoresizingMaskIntoConstraints = false, ButtonWidth = 12 };
			scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			// From here the base owns scrollButtons and disposes it.
			SetDisplayedView(scrollButtons);
			// Multiplier 1 with constant -80 is applied as written; the step-button width is
			// derived from this view's width by those exact factors.
			AddConstraint(NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Width, NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 1, -80));
		}

		void Bind()
		{
			// The expression list names CurrentValue as the source of the text, which is formatted
			// with FormatEngineeringNumber; the returned binding is kept so that Dispose ends it.
			disposables.Add(rangeInput.Localize(
				() => rangeInput.Text,
				viewModel,
				new Expression<Func<object>>[] {() => viewModel.CurrentValue},
				ValueConverters.FormatEngineeringNumber));
			button.Activated += OnButtonActivated;
			disposables.Add(scrollButtons.RightButton.BindCommand<ThemeSettingsItem>(viewModel.Next));
			disposables.Add(scrollButtons.LeftButton.BindCommand<ThemeSettingsItem>(viewModel.Previous));
		}

		void OnButtonActivated(object sender, EventArgs args)
		{
			rangeInput.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handler is removed before disposal so that a later activation cannot call
				// Refresh on a disposed rangeInput.
				button.Activated -= OnButtonActivated;
				disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
