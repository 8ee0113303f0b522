/*
 * Holds a filter cut-off as an EngineeringNumber kept between 1 and MaxCutoff, which can be
 * changed only while Enabled is true. Every write to Threshold is clamped into Range and ignored
 * while disabled, whether it is typed or comes from a step command. Each real change of Threshold
 * or Enabled re-raises both commands' can-execute state, so their buttons follow. The owning
 * options step sets Enabled from the chosen filter.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// The cut-off of a probe's high-pass software filter, which can be set only while that
    /// filter is chosen; the step buttons halve or double it within its range.
    /// </summary>
    public class ProbeOptionsLowCutoffFrequencyViewModel : ViewModelBase
    {
        private const double MaxCutoff = 1e6;
        private EngineeringNumber threshold;
        private bool enabled;

        public ProbeOptionsLowCutoffFrequencyViewModel(double cutoff)
        {
            Range = new Range<EngineeringNumber>(new EngineeringNumber(1, EngineeringUnit.Empty), new EngineeringNumber(MaxCutoff, EngineeringUnit.Empty));
            // The starting value is clamped like later writes but skips the Enabled check, so a
            // stored cut-off of 0.2 starts at 1 and one of 5e6 starts at 1e6.
            threshold = new EngineeringNumber(Math.Max(Range.Min.Value, Math.Min(Range.Max.Value, cutoff)), EngineeringUnit.Empty);
            // Doubling can overshoot the top: from 600000 it asks for 1200000, which the setter
            // clamps to 1e6. The command then disables, because the value has reached that end.
            IncreaseCommand = new ActionCommand(() => Threshold = new EngineeringNumber(threshold.Value * 2, threshold.Unit), () => enabled && threshold.Value < Range.Max.Value);
            DecreaseCommand = new ActionCommand(() => Threshold = new EngineeringNumber(threshold.Value / 2, threshold.Unit), () => enabled && threshold.Value > Range.Min.Value);
        }

        /// <summary>
        /// The cut-off; a value outside <see cref="Range"/> is held at its nearer end.
        /// </summary>
        public EngineeringNumber Threshold
        {
            get => threshold;
            set
            {
                // A null write, or any write while disabled, leaves the value as it was, so a
                // binding cannot change a cut-off that the chosen filter does not use.
                if (value == null || !enabled)
                    return;
                var clamped = Math.Max(Range.Min.Value, Math.Min(Range.Max.Value, value.Value));
                // The stored number always gets an empty unit, whatever unit the written value
                // carried; the commands are raised only when the value really changed.
                if (SetProperty(ref threshold, new EngineeringNumber(clamped, EngineeringUnit.Empty)))
                    RaiseCommandsChanged();
            }
        }

        public Range<EngineeringNumber> Range { get; }

        public bool Enabled
        {
            get => enabled;
            set
            {
                if (SetProperty(ref enabled, value))
                    RaiseCommandsChanged();
            }
        }

        public ICommand IncreaseCommand { get; }

        public ICommand DecreaseCommand { get; }

        private void RaiseCommandsChanged()
        {
            ((ActionCommand)IncreaseCommand).RaiseCanExecuteChanged();
            ((ActionCommand)DecreaseCommand).RaiseCanExecuteChanged();
        }
    }
}
