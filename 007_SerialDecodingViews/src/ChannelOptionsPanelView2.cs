/*
 * Builds a vertical stack of channel option panels from one view model that holds a child view
 * model per option. The constructor stores the view model, then asks the view locator to create
 * one view per child view model. It adds each view as a subview and chains them top to bottom with
 * Auto Layout constraints. The gaps before some panels shrink to zero when their option is
 * unavailable. Each created view is kept in a composite disposable and released when this view is
 * disposed.
 */
using System.Reactive.Disposables;

using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions.Tabs;

using AppKit;

namespace SerialDecodingViews
{
	/// <summary>
	/// Needs a fully built ChannelOptionsPanelVerticalTabViewModel, because every child view model
	/// is read while the layout is built.
	/// </summary>
	public class ChannelOptionsPanelView2 : NSView
	{
		/// <summary>
		/// Holds the panel's view model; both the constructor and LayoutControls read its child
		/// view models from here.
		/// </summary>
		ChannelOptionsPanelVerticalTabViewModel fls;

		//getting view locator to resolve view model's views.
		private IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

		/// <summary>
		/// Gathers every created child view so one Dispose call releases them all.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		/// <summary>
		/// Order matters: the child views are created and constrained first, and only then is
		/// Invalidate called on the view model, so the views already exist when that call runs.
		/// </summary>
		public ChannelOptionsPanelView2 (ChannelOptionsPanelVerticalTabViewModel viewModel)
		{
			fls = viewModel;

			this.LayoutControls();
			fls.Invalidate();
		}

		private void LayoutControls()
		{
			// Each view is created from the runtime type of its child view model, so the locator's
			// mapping decides which view class appears. The first two are cast to concrete view
			// types and the rest only to NSView.
			ChannelEnabledOptionView enabledView = viewLocator.CreateView(fls.EnabledViewModel.GetType(), fls.EnabledViewModel) as ChannelEnabledOptionView;
			ChannelRangeOptionView rangeView = viewLocator.CreateView(fls.RangeOptionsViewModel.GetType(), fls.RangeOptionsViewModel) as ChannelRangeOptionView;
			NSView couplingView = viewLocator.CreateView(fls.CouplingOptionViewModel.GetType(), fls.CouplingOptionViewModel) as NSView;
			NSView invertView = viewLocator.CreateView(fls.InvertOptionViewModel.GetType(), fls.InvertOptionViewModel) as NSView;
			NSView bandwidthView = viewLocator.CreateView(fls.BandwidthFilterOptionViewModel.GetType(), fls.BandwidthFilterOptionViewModel) as NSView;
			NSView analogOffsetView = viewLocator.CreateView(fls.AnalogOffsetOptionViewModel.GetType(), fls.AnalogOffsetOptionViewModel) as NSView;
			NSView htPickupView = viewLocator.CreateView(fls.ChannelHtPickupProbeModeViewModel.GetType(), fls.ChannelHtPickupProbeModeViewModel) as NSView;
			NSView zeroOffsetView = viewLocator.CreateView(fls.ChannelZeroOffsetViewModel.GetType(), fls.ChannelZeroOffsetViewModel) as NSView;
			NSView frequencyCountingView = viewLocator.CreateView(fls.ChannelFrequencyCountingViewModel.GetType(), fls.ChannelFrequencyCountingViewModel) as NSView;

			// These are added here so that Dispose can later release every view this method
			// created.
			this.disposables.Add(enabledView);
			this.disposables.Add(rangeView);
			this.disposables.Add(couplingView);
			this.disposables.Add(invertView);
			this.disposables.Add(bandwidthView);
			this.disposables.Add(analogOffsetView);
			this.disposables.Add(htPickupView);
			this.disposables.Add(zeroOffsetView);
			this.disposables.Add(frequencyCountingView);

			AddSubview(enabledView);
			AddSubview(rangeView);
			AddSubview(couplingView);
			AddSubview(invertView);
			AddSubview(bandwidthView);
			AddSubview(analogOffsetView);
			AddSubview(htPickupView);
			AddSubview(zeroOffsetView);
			AddSubview(frequencyCountingView);

			// Switching off autoresizing-mask translation lets the constraints below alone set
			// each subview's frame. Mask-derived constraints would otherwise compete with them.
			foreach (var subview in Subviews)
				subview.TranslatesAutoresizingMaskIntoConstraints = false;

			// Each of these spacings is 15 points when the option is available and 0 otherwise.
			// For example, if coupling is unavailable, couplingSpacing is 0 and the coupling
			// view's top sits directly on the range view's bottom.
			var couplingSpacing = (!fls.CouplingOptionViewModel.IsAvailable ? 0 : 1) != 0 ? 15 : 0;
			var htPickupSpacing = (!fls.ChannelHtPickupProbeModeViewModel.IsAvailable ? 0 : 1) != 0 ? 15 : 0;
			var bandwidthSpacing =(!fls.BandwidthFilterOptionViewModel.IsAvailable ? 0 : 1) != 0 ? 15 : 0;
			var analogOffsetAvailable = 0;
			if (fls.AnalogOffsetOptionViewModel.IsAvailable) 
				analogOffsetAvailable = 1;
			else
				analogOffsetAvailable = 0;
			var analogOffsetSpacing = analogOffsetAvailable != 0 ? 15 : 0;
			// Unlike the others, this gap depends on IsSupported rather than IsAvailable.
			var frequencyCountingSpacing = fls.ChannelFrequencyCountingViewModel.IsSupported ? 15 : 0;
			
			// The vertical chain runs enabled, range, coupling, bandwidth, invert, analog offset,
			// HT pickup, zero offset, frequency counting. This differs from the order the views
			// were added in. Every view is inset 9 points from the left and pinned to the right
			// edge; the range view alone uses a right constant of 1. The last constraint ties the
			// final view's bottom to this view's bottom, so the stack's height sets the panel's
			// height.
			this.AddConstraints(
				NSLayoutConstraint.Create(enabledView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 10),
				NSLayoutConstraint.Create(enabledView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(enabledView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(rangeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, enabledView, NSLayoutAttribute.Bottom, 1f, 15),
				NSLayoutConstraint.Create(rangeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(rangeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 1),

				NSLayoutConstraint.Create(couplingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, rangeView, NSLayoutAttribute.Bottom, 1f, couplingSpacing),
				NSLayoutConstraint.Create(couplingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(couplingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(bandwidthView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, couplingView, NSLayoutAttribute.Bottom, 1f, bandwidthSpacing),
				NSLayoutConstraint.Create(bandwidthView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(bandwidthView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(invertView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bandwidthView, NSLayoutAttribute.Bottom, 1f, 15),
				NSLayoutConstraint.Create(invertView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(invertView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(analogOffsetView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, invertView, NSLayoutAttribute.Bottom, 1f, analogOffsetSpacing),
				NSLayoutConstraint.Create(analogOffsetView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(analogOffsetView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(htPickupView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, analogOffsetView, NSLayoutAttribute.Bottom, 1f, htPickupSpacing),
				NSLayoutConstraint.Create(htPickupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(htPickupView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(zeroOffsetView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, htPickupView, NSLayoutAttribute.Bottom, 1f, 15),
				NSLayoutConstraint.Create(zeroOffsetView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(zeroOffsetView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

				NSLayoutConstraint.Create(frequencyCountingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, zeroOffsetView, NSLayoutAttribute.Bottom, 1f, frequencyCountingSpacing),
				NSLayoutConstraint.Create(frequencyCountingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
				NSLayoutConstraint.Create(frequencyCountingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),
				NSLayoutConstraint.Create(frequencyCountingView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0)
			);
		}

		/// <summary>
		/// When disposing is true, the composite releases every child view created in
		/// LayoutControls before the base NSView disposal runs. On the finalizer path, disposing is
		/// false, so only the base call happens.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
