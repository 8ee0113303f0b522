/*
 * Scope measurement settings built by MeasurementDefinitions.CreateEditSettings, whose edges flag
 * arrives as isSignalMeasurement and whose levels flag arrives as thresholdUsed. Each pair of
 * options is one stored flag with its complement computed, and each setter raises both sides so
 * two-button views stay in step. The ruler threshold also widens the base test for showing the
 * rulers' view choice. Hysteresis is stepped by half a percent and clamped to 0 to 50.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Channels;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The settings of a scope measurement. Edge measurements find edges at an automatic
    /// threshold or at the rulers, with hysteresis in percent; rise and fall times are taken
    /// between 10 and 90% or 20 and 80% of the step. The rulers' view is asked for while the
    /// rulers bound the measurement or set its threshold.
    /// </summary>
    public class MeasurementEditSettingsViewModel : MeasurementEditViewModelBase
    {
        /// <summary>
        /// 10 to 90% is the default; false means 20 to 80%.
        /// </summary>
        private bool isThresholdTen = true;
        private bool useRulerThreshold;
        private EngineeringNumber hysteresisPercent = new EngineeringNumber(1.5, EngineeringUnit.Empty);

        public MeasurementEditSettingsViewModel(string heading, IReadOnlyList<StandInChannel> channels, StandInChannel channel, bool isSignalMeasurement, bool thresholdUsed)
            : base(heading, channels, channel)
        {
            IsSignalMeasurement = isSignalMeasurement;
            ThresholdUsed = thresholdUsed;
            SetThresholdToTen = new ActionCommand(() => IsThresholdTen = true);
            SetThresholdToTwenty = new ActionCommand(() => IsThresholdTen = false);
            SetAutomaticThreshold = new ActionCommand(() => UseRulerThreshold = false);
            SetRulerThreshold = new ActionCommand(() => UseRulerThreshold = true);
            // Steps from the field by half a percent and goes back through the setter, so a step
            // past 0 or 50 is clamped.
            IncreaseHysteresis = new ActionCommand(() => HysteresisPercent = HysteresisRange.Step(hysteresisPercent, 0.5));
            DecreaseHysteresis = new ActionCommand(() => HysteresisPercent = HysteresisRange.Step(hysteresisPercent, -0.5));
        }

        public bool IsSignalMeasurement { get; }

        public bool ThresholdUsed { get; }

        public ICommand SetThresholdToTen { get; }

        public ICommand SetThresholdToTwenty { get; }

        public bool IsThresholdTen
        {
            get => isThresholdTen;
            private set
            {
                // IsThresholdTwenty has no field of its own, so it is raised only when the stored
                // flag really changes.
                if (SetProperty(ref isThresholdTen, value))
                    RaisePropertyChanged(nameof(IsThresholdTwenty));
            }
        }

        public bool IsThresholdTwenty => !isThresholdTen;

        public ICommand SetAutomaticThreshold { get; }

        public ICommand SetRulerThreshold { get; }

        public bool UseRulerThreshold
        {
            get => useRulerThreshold;
            private set
            {
                if (!SetProperty(ref useRulerThreshold, value))
                    return;
                RaisePropertyChanged(nameof(UseAutomaticThreshold));
                // The window option's visibility depends on this flag too, through the override
                // below.
                RaisePropertyChanged(nameof(IsMeasurementWindowOptionVisible));
            }
        }

        public bool UseAutomaticThreshold => !useRulerThreshold;

        /// <summary>
        /// Either bound needs a view's rulers: for example, whole-trace scope with a ruler
        /// threshold still shows the choice, as does BetweenRulers with an automatic threshold.
        /// </summary>
        public override bool IsMeasurementWindowOptionVisible => base.IsMeasurementWindowOptionVisible || useRulerThreshold;

        public Range<EngineeringNumber> HysteresisRange { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(0, EngineeringUnit.Empty), new EngineeringNumber(50, EngineeringUnit.Empty));

        public EngineeringNumber HysteresisPercent
        {
            get => hysteresisPercent;
            // Only the number of the incoming value reaches the clamp.
            set => SetProperty(ref hysteresisPercent, HysteresisRange.Clamp(value.Value));
        }

        public ICommand IncreaseHysteresis { get; }

        public ICommand DecreaseHysteresis { get; }
    }
}
