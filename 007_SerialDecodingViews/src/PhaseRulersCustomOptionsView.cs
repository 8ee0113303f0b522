/*
 * Shows three option panels, lower, upper and unit, each built from a sub view model of the custom
 * phase ruler options view model. The view locator creates the panels. Auto Layout places the
 * lower and upper panels side by side at the top and the unit panel beneath them. The constructor
 * builds and constrains the panels before calling Invalidate on the view model. The panels are
 * collected in _cleanup, so disposing this view disposes them too.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Rulers.Phase;
using Velbebex.ViewModels.Rulers.Phase.Custom;

namespace SerialDecodingViews
{
	public class PhaseRulersCustomOptionsView : NSView
	{
		private PhaseRulersCustomOptionsViewModel _vm;
		/// <summary>
		/// A field initializer, so it has run before the constructor body calls resetView, which
		/// needs the locator.
		/// </summary>
		private IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		private readonly CompositeDisposable _cleanup = new CompositeDisposable();

		public PhaseRulersCustomOptionsView (PhaseRulersCustomOptionsViewModel vm)
		{
			_vm = vm;
			resetView ();
			// Invalidate runs only after the panels are built and constrained.
			_vm.Invalidate ();
		}

		private void resetView()
		{
			// The view model's runtime type picks the view, and the result is cast to the panel
			// type this layout expects.
			var lowerOptionView = _viewLocator.CreateView(_vm.LowerOptionViewModel.GetType(), _vm.LowerOptionViewModel) as PhaseRulersLowerOptionView;
			_cleanup.Add(lowerOptionView);
			var upperOptionView = _viewLocator.CreateView(_vm.UpperOptionViewModel.GetType(), _vm.UpperOptionViewModel) as UpperRulerOptionView;
			_cleanup.Add(upperOptionView);
			var unitOptionView = _viewLocator.CreateView(_vm.UnitOptionViewModel.GetType(), _vm.UnitOptionViewModel) as PhaseRulersUnitOptionView;
			_cleanup.Add(unitOptionView);

			AddSubview(lowerOptionView);
			AddSubview(upperOptionView);
			AddSubview(unitOptionView);

			var subviews = this.Subviews;
			// Turns off autoresizing-mask translation on every subview so the explicit constraints
			// below are the only ones positioning them.
			for (int i = 0; i < subviews.Length; i++) {
				subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
			}

			// Lower and upper share the top edge and bottom, with a 20-point gap and equal widths,
			// so each takes about half the width. The unit panel sits 19 points below both, which
			// agrees because their bottoms are equal. It is as wide as the lower panel and pins
			// the bottom edge.
			AddConstraints(
				NSLayoutConstraint.Create(lowerOptionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(lowerOptionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(upperOptionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(upperOptionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, lowerOptionView, NSLayoutAttribute.Right, 1, 20),
				NSLayoutConstraint.Create(upperOptionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(upperOptionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, lowerOptionView, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(upperOptionView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, lowerOptionView, NSLayoutAttribute.Width, 1, 0),

				NSLayoutConstraint.Create(unitOptionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, upperOptionView, NSLayoutAttribute.Bottom, 1, 19),
				NSLayoutConstraint.Create(unitOptionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, lowerOptionView, NSLayoutAttribute.Bottom, 1, 19),
				NSLayoutConstraint.Create(unitOptionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(unitOptionView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, lowerOptionView, NSLayoutAttribute.Width, 1, 0),
				NSLayoutConstraint.Create(unitOptionView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the three panels, which were added to _cleanup when they were created.
				_cleanup.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
