/*
 * Holds a k-factor between 0.1 and 10 that can be changed only while the owner's selected probe is
 * custom. Both step commands and direct sets go through the KFactor setter, which clamps and
 * rounds the value. When the owner's selected probe changes, IsAvailable is raised and both
 * commands are rechecked.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The k-factor of the channel's custom probe, which can be set only while a custom probe is
    /// the channel's probe. The step buttons move it a tenth, within its range.
    /// </summary>
    public class ProbeKFactorViewModel : ViewModelBase
    {
        private const double Step = 0.1;
        private readonly ChannelProbeOptionViewModel owner;
        private readonly IDisposable subscription;
        /// <summary>
        /// Starts at 1 and keeps its value when the selected probe changes, since nothing here
        /// resets it.
        /// </summary>
        private EngineeringNumber kFactor = new EngineeringNumber(1, EngineeringUnit.KFactor);

        public ProbeKFactorViewModel(ChannelProbeOptionViewModel owner)
        {
            this.owner = owner;
            KFactorRange = new Range<EngineeringNumber>(new EngineeringNumber(Step, EngineeringUnit.KFactor), new EngineeringNumber(10, EngineeringUnit.KFactor));
            // Each step adds 0.1 to the current value, or takes 0.1 from it. The setter then
            // clamps, so Increase at 10 leaves the value at 10.
            IncreaseKFactor = new ActionCommand(() => KFactor = new EngineeringNumber(kFactor.Value + Step, kFactor.Unit), () => IsAvailable);
            DecreaseKFactor = new ActionCommand(() => KFactor = new EngineeringNumber(kFactor.Value - Step, kFactor.Unit), () => IsAvailable);
            subscription = owner.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelProbeOptionViewModel.SelectedProbe))
                {
                    RaisePropertyChanged(nameof(IsAvailable));
                    ((ActionCommand)IncreaseKFactor).RaiseCanExecuteChanged();
                    ((ActionCommand)DecreaseKFactor).RaiseCanExecuteChanged();
                }
            });
        }

        public bool IsAvailable => owner.SelectedProbe != null && owner.SelectedProbe.IsCustom;

        /// <summary>
        /// The k-factor; a value outside <see cref="KFactorRange"/> is held at its nearer end.
        /// </summary>
        public EngineeringNumber KFactor
        {
            get => kFactor;
            set
            {
                // A null value is ignored, and so is any set made while no custom probe is
                // selected, so the step commands change nothing then.
                if (value == null || !IsAvailable)
                    return;
                // Clamps to the range 0.1 to 10 and rounds to six places, so repeated 0.1 steps do
                // not collect binary error. For example, stepping up from 0.2 gives 0.3 rather
                // than 0.30000000000000004, 12 becomes 10, and 0.05 becomes 0.1.
                var clamped = Math.Round(Math.Max(KFactorRange.Min.Value, Math.Min(KFactorRange.Max.Value, value.Value)), 6);
                // The stored number always takes the k-factor unit, whatever unit the given value
                // had.
                SetProperty(ref kFactor, new EngineeringNumber(clamped, EngineeringUnit.KFactor));
            }
        }

        public Range<EngineeringNumber> KFactorRange { get; }

        public ICommand IncreaseKFactor { get; }

        public ICommand DecreaseKFactor { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
