/*
 * Builds a view with a localized label above a grid of probe-mode choices bound to a
 * ChannelHtPickupProbeModeViewModel, and collapses the view when the view model's IsAvailable is
 * false. CreateUI must run before SetupDataBindings, because the bindings use the label and grid
 * it creates, and viewModel must already be set because the grid takes it. Subscriptions and the
 * grid are gathered in one CompositeDisposable and released in Dispose.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.ChannelOptions;
using System;
using AppKit;
using System.Linq;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
	public partial class ProbeModeView : NSView
	{
		readonly ISynchronizer syncCtxt;
		private ChannelHtPickupProbeModeViewModel viewModel;
		readonly CompositeDisposable disposables;
		ThemedTextField2 textField;
		/// <summary>
		/// Its labels come from a key built for each choice s, so a choice "X" reads
		/// "Probes.DeviceProbeModeXText".
		/// </summary>
		CollectionGridView<ChannelHtPickupProbeModeViewModel> probeModeComboBox;
		NSLayoutConstraint visibleConstraint;
		NSLayoutConstraint hiddenConstraint;
		nfloat margin;
		nfloat wrapperMargin;

		private void CreateUI()
		{
			textField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
			};
			AddSubview(textField);

			probeModeComboBox = new CollectionGridView<ChannelHtPickupProbeModeViewModel>(
				viewModel, vm => vm.ProbeMode, vm => vm.ProbeModeChoices, s => $"Probes.DeviceProbeMode{s}Text",
				null, default(BindingMode), true, 3, null, -1, -1
				);
			AddSubview(probeModeComboBox);

			// Pinning the grid's bottom to this view's bottom lets the view grow to hold the grid.
			visibleConstraint = NSLayoutConstraint.Create(probeModeComboBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0f);
			// Tying the view's bottom to its own top forces its height to zero.
			hiddenConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0f);

			AddConstraints(new[] {
				textField.TopAnchor.ConstraintEqualToAnchor(TopAnchor, margin),
				textField.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor, 0),
				textField.RightAnchor.ConstraintEqualToAnchor(RightAnchor, 0),
				probeModeComboBox.WidthAnchor.ConstraintEqualToConstant(wrapperMargin),
				probeModeComboBox.TopAnchor.ConstraintEqualToAnchor(TopAnchor, wrapperMargin),
				probeModeComboBox.LeftAnchor.ConstraintEqualToAnchor(LeftAnchor, 0),
				probeModeComboBox.RightAnchor.ConstraintLessThanOrEqualToAnchor(RightAnchor, 0)
			});
		}

		private void SetupDataBindings()
		{
			disposables.Add(textField.Localize("Probes.DeviceProbeFeatureId1Text"));
			disposables.Add(probeModeComboBox);

			// Both constraints are removed before one is added, so only one of them is active at a
			// time.
			Action<bool> changed = visible =>
			{
				if (Constraints.Contains(visibleConstraint)) RemoveConstraint(visibleConstraint);
				if (Constraints.Contains(hiddenConstraint)) RemoveConstraint(hiddenConstraint);
				AddConstraint(visible ? visibleConstraint : hiddenConstraint);
			};

			// The disposable returned here ends the IsAvailable subscription when the view is
			// disposed.
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, changed));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// This releases the label localization, the grid and the availability
				// subscription.
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
