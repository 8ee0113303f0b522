/*
 * A panel with a localized label above a K factor input whose step buttons run the view model's
 * increase and decrease commands. Initialize builds and lays out the subviews, then
 * BindLocalization and BindData subscribe to the label text, the KFactor value and IsAvailable,
 * and the constructor ends by invalidating the view model. Every subview and subscription shares
 * one CompositeDisposable, which Dispose releases. UpdateVisibility checks that container, so a
 * late IsAvailable notification does nothing once the view is disposed.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace SerialDecodingViews {
	internal sealed class ProbeKFactorView : NSView {
		private readonly ProbeKFactorViewModel viewModel;
		private readonly CompositeDisposable disposable = new CompositeDisposable();

		private ThemedTextField2 kFactorLabel;
		private RangeInputView<ProbeKFactorViewModel> kFactorInput;
		private ScrollButtons stepper;

		public ProbeKFactorView(ProbeKFactorViewModel viewModel) {
			this.viewModel = viewModel;

			Initialize();
			BindLocalization();
			BindData();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		private void Initialize() {
			kFactorLabel = new ThemedTextField2 {
				PlaceholderString = "K factor",
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont
			};

			// Subviews go into the disposable too, so disposing the panel disposes them along with
			// the bindings.
			disposable.Add(kFactorLabel);

			AddSubview(kFactorLabel);

			// The input reads KFactor and KFactorRange through the two selector expressions. It is
			// not added as a subview here but handed to the stepper below.
			kFactorInput = new RangeInputView<ProbeKFactorViewModel>(viewModel, vm => vm.KFactor, vm => vm.KFactorRange, 3, null){ 
				TranslatesAutoresizingMaskIntoConstraints = false,
				HasBackground = false,
				TextFont = AppFonts.SystemFont,
				TextAlignment = NSTextAlignment.Center
				};

			disposable.Add(kFactorInput);

			stepper = new ScrollButtons(kFactorInput, true) {
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = ConstantTable.a(20)
			};

			// Both step buttons get the same square bezel.
			stepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			stepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			disposable.Add(stepper);

			AddSubview(stepper);

			// The label spans the full width at a fixed height, offset from the top. The stepper
			// fills the space from 5 points below the label down to the bottom. Its right edge
			// uses a multiplier on this view's right edge rather than a constant offset.
			AddConstraints(new[] {
				NSLayoutConstraint.Create(kFactorLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
				NSLayoutConstraint.Create(kFactorLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, ConstantTable.a(19)),
				NSLayoutConstraint.Create(kFactorLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
				NSLayoutConstraint.Create(kFactorLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, ConstantTable.a(19)),

				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, kFactorLabel, NSLayoutAttribute.Bottom, 1f, 5),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)ConstantTable.c(27), 0),
				NSLayoutConstraint.Create(stepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0)
				});
		}

		private void BindLocalization() {
			disposable.Add(kFactorLabel.Localize("Probes.KFactorLabel"));
		}

		private void BindData() {
			disposable.Add((IDisposable)CommandBindingExtensions.BindCommand(stepper.RightButton, viewModel.IncreaseKFactor));
			disposable.Add((IDisposable)CommandBindingExtensions.BindCommand(stepper.LeftButton, viewModel.DecreaseKFactor));
			// KFactor changes are routed to UpdateKFactor and IsAvailable changes to
			// UpdateVisibility. All of these subscriptions are released with the panel.
			disposable.Add(viewModel.AttachMethodUp(() => viewModel.KFactor, UpdateKFactor));
			disposable.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, UpdateVisibility));
		}

		private void UpdateKFactor(EngineeringNumber kFactor) {
			// A null value makes kFactor?.Unit null, which is unequal to KFactor, so null and
			// values in other units both return early. The previous text is left unchanged in
			// either case.
			if (kFactor?.Unit != EngineeringUnit.KFactor) {
				return;
			}

			kFactorInput.Text = kFactor.ToString();
		}

		private void UpdateVisibility(bool isAvailable) {
			// Guards against notifications that arrive after Dispose has released the bindings.
			if (disposable.IsDisposed) {
				return;
			}

			// For example, IsAvailable false sets Hidden to true, and true shows the panel again.
			Hidden = isAvailable == false;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
