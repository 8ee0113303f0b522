/*
 * Builds a vertical panel of four stacked controls: a localized heading, a pair of On/Off buttons
 * bound to the view model's SetOn/SetOff actions and IsOn/IsOff flags, a second label, and a grid
 * bound to the view model's Views collection and CurrentView. Initialize pins the top, left and
 * right edges once. The panel's bottom edge is tied either to the grid or to the buttons, and
 * UpdateBottomConstraint re-chooses it when IsOn is reported through AttachMethodUp or the Views
 * collection raises CollectionChanged. Subscriptions and child views go into one
 * CompositeDisposable, which is released in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace SerialDecodingViews
{
	public class SerialDecodingTimeRulersView : NSView
	{
		/// <summary>
		/// Gap between a label and the control directly beneath it.
		/// </summary>
		private static readonly nfloat LabelSpacing = SpacingMetrics.LeadingInset;
		/// <summary>
		/// Larger gap between the On/Off buttons and the following label.
		/// </summary>
		private static readonly nfloat SectionSpacing = SpacingMetrics.TrailingInset;

		private readonly SerialDecodingTimeRulersViewModel viewModel;
		private readonly CompositeDisposable disposables = new CompositeDisposable();
		private ThemedTextField2 betweenRulersLabel;
		private ThemedTextField2 rulerViewLabel;
		private BoundView<SerialDecodingTimeRulersViewModel> onOffButtons;
		private CollectionGridView<SerialDecodingTimeRulersViewModel> viewsGrid;
		/// <summary>
		/// Created once in Initialize and not installed there; UpdateBottomConstraint keeps exactly
		/// one of these two installed at a time.
		/// </summary>
		private NSLayoutConstraint gridBottomConstraint;
		private NSLayoutConstraint buttonsBottomConstraint;

		public SerialDecodingTimeRulersView(SerialDecodingTimeRulersViewModel vm)
		{
			viewModel = vm;
			Initialize();
		}

		private void Initialize()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;

			betweenRulersLabel = ControlFactory.MakeLabel(disposables, this, false);
			betweenRulersLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			disposables.Add(CocoaLocalisationExtensions.Localize(betweenRulersLabel, "SerialDecoding.BetweenTimeRulers"));

			onOffButtons = new BoundView<SerialDecodingTimeRulersViewModel>(viewModel, BindingMode.Default, 6);
			onOffButtons.TranslatesAutoresizingMaskIntoConstraints = false;
			onOffButtons.Bind(viewModel.SetOn, vm => vm.IsOn, "CommonTerms.On", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;
			onOffButtons.Bind(viewModel.SetOff, vm => vm.IsOff, "CommonTerms.Off", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
			AddSubview(onOffButtons);
			disposables.Add(onOffButtons);

			rulerViewLabel = ControlFactory.MakeLabel(disposables, this, false);
			rulerViewLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			disposables.Add(CocoaLocalisationExtensions.Localize(rulerViewLabel, "SerialDecoding.RulerView"));
			AddSubview(rulerViewLabel);

			viewsGrid = new CollectionGridView<SerialDecodingTimeRulersViewModel>(viewModel, vm => vm.CurrentView, vm => vm.Views, null, null, BindingMode.Default, true, 6, null, -1, -1);
			viewsGrid.TranslatesAutoresizingMaskIntoConstraints = false;
			AddSubview(viewsGrid);
			disposables.Add(viewsGrid);

			// Both bottom constraints must exist before UpdateBottomConstraint first runs, since
			// it adds one of them by reference.
			gridBottomConstraint = NSLayoutConstraint.Create(viewsGrid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
			buttonsBottomConstraint = NSLayoutConstraint.Create(onOffButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);

			// Chains the controls top to bottom: heading, buttons (LabelSpacing below), second
			// label (SectionSpacing below), grid (LabelSpacing below), each stretched to the
			// panel's left and right edges.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(betweenRulersLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(betweenRulersLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(betweenRulersLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(onOffButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, betweenRulersLabel, NSLayoutAttribute.Bottom, 1, LabelSpacing),
				NSLayoutConstraint.Create(onOffButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(onOffButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(rulerViewLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, onOffButtons, NSLayoutAttribute.Bottom, 1, SectionSpacing),
				NSLayoutConstraint.Create(rulerViewLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(rulerViewLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(viewsGrid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, rulerViewLabel, NSLayoutAttribute.Bottom, 1, LabelSpacing),
				NSLayoutConstraint.Create(viewsGrid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(viewsGrid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
			});

			// Re-chooses the bottom edge with the new value whenever the IsOn notification
			// arrives.
			disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsOn, new Action<bool>(UpdateBottomConstraint)));
			// The collection count also feeds the bottom-edge choice, so changes to Views must
			// trigger it even when IsOn stays the same.
			disposables.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, object, NotifyCollectionChangedEventArgs>(
					handler => viewModel.Views.CollectionChanged += handler,
					handler => viewModel.Views.CollectionChanged -= handler)
				.Subscribe(pattern => OnViewsChanged(pattern.Sender, pattern.EventArgs)));

			// Installs the first bottom constraint; without this call the panel's height would not
			// be determined until IsOn or Views changed.
			UpdateBottomConstraint(viewModel.IsOn);
		}

		private void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateBottomConstraint(viewModel.IsOn);
		}

		/// <summary>
		/// Clears any installed bottom constraint, then adds one. Example: IsOn true with 2 views
		/// picks the grid's bottom; IsOn true with 1 view, or IsOn false with any count, picks the
		/// buttons' bottom.
		/// </summary>
		private void UpdateBottomConstraint(bool isOn)
		{
			// Contains checks keep RemoveConstraint limited to a constraint that is currently
			// installed, which matters on the first call when neither is.
			if (Constraints.Contains(gridBottomConstraint))
			{
				RemoveConstraint(gridBottomConstraint);
			}
			if (Constraints.Contains(buttonsBottomConstraint))
			{
				RemoveConstraint(buttonsBottomConstraint);
			}
			AddConstraint(isOn && viewModel.Views.Count > 1 ? gridBottomConstraint : buttonsBottomConstraint);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the subscriptions, the buttons view and the grid before the base NSView
				// is disposed.
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
