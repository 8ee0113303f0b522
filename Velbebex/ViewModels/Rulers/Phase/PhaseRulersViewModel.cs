/*
 * Owns five option view models and keeps their IsEnabled flags in step with two inputs: whether
 * the rulers are on, and which boundary mode is chosen. A subscription merges the property-changed
 * streams of the on/off option and the boundary-mode option, filtered to Enabled and BoundaryMode,
 * and reruns UpdateEnabled on each change. The constructor also runs UpdateEnabled once so the
 * flags start correct. Disposing ends the subscription and then disposes the children.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// The phase ruler options. While the phase rulers are off no other option can be changed; the
    /// custom bounds and unit can be changed only in the custom boundary mode.
    /// </summary>
    public class PhaseRulersViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the merged subscription so Dispose can end it before the children are disposed.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public PhaseRulersViewModel()
        {
            subscriptions.Add(EnabledOptionViewModel.WhenPropertyChanged.Where(p => p == nameof(PhaseRulersEnabledOptionViewModel.Enabled))
                .Merge(BoundaryModeOptionViewModel.WhenPropertyChanged.Where(p => p == nameof(PhaseRulersBoundaryModeOptionViewModel.BoundaryMode)))
                .Subscribe(_ => UpdateEnabled()));
            // This call is needed because the subscription fires only on later changes. At start
            // Enabled is false, so every option starts locked.
            UpdateEnabled();
        }

        public PhaseRulersEnabledOptionViewModel EnabledOptionViewModel { get; } = new PhaseRulersEnabledOptionViewModel();

        public PhaseRulersBoundaryModeOptionViewModel BoundaryModeOptionViewModel { get; } = new PhaseRulersBoundaryModeOptionViewModel();

        public PhaseRulersCustomOptionsViewModel CustomOptionsViewModel { get; } = new PhaseRulersCustomOptionsViewModel();

        public PhaseRulersPartitionsOptionViewModel PartitionsOptionViewModel { get; } = new PhaseRulersPartitionsOptionViewModel();

        public PhaseRulersWrapOptionViewModel WrapOptionViewModel { get; } = new PhaseRulersWrapOptionViewModel();

        private void UpdateEnabled()
        {
            var enabled = EnabledOptionViewModel.Enabled;
            // The custom bounds and unit unlock only when both conditions hold. For example,
            // rulers on with ZeroTo360 unlocks the boundary mode, partitions and wrap, but keeps
            // all four custom flags false.
            var custom = enabled && BoundaryModeOptionViewModel.BoundaryMode == PhaseRulersBoundaryMode.Custom;
            BoundaryModeOptionViewModel.IsEnabled = enabled;
            PartitionsOptionViewModel.IsEnabled = enabled;
            WrapOptionViewModel.IsEnabled = enabled;
            CustomOptionsViewModel.IsEnabled = custom;
            CustomOptionsViewModel.LowerOptionViewModel.IsEnabled = custom;
            CustomOptionsViewModel.UpperOptionViewModel.IsEnabled = custom;
            CustomOptionsViewModel.UnitOptionViewModel.IsEnabled = custom;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
                EnabledOptionViewModel.Dispose();
                BoundaryModeOptionViewModel.Dispose();
                CustomOptionsViewModel.Dispose();
                PartitionsOptionViewModel.Dispose();
                WrapOptionViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
