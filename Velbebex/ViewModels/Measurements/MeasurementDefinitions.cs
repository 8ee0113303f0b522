using System.Collections.Generic;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Which group each measurement is listed under and which settings it is edited with: edge
    /// measurements take a threshold and hysteresis, rise and fall times also the edge levels;
    /// spectrum measurements take a peak span, at a peak also the rulers, and distortion the
    /// harmonics.
    /// </summary>
    public static class MeasurementDefinitions
    {
        public static MeasurementCategory CategoryOf(MeasurementKind kind)
        {
            if (kind <= MeasurementKind.AcRms)
                return MeasurementCategory.BasicMeasurements;
            if (kind <= MeasurementKind.TrueRms)
                return MeasurementCategory.AmplitudeMeasurements;
            if (kind <= MeasurementKind.LowPulseWidth)
                return MeasurementCategory.TimeMeasurements;
            return MeasurementCategory.SpectrumMeasurements;
        }

        /// <summary>
        /// The unit a measurement's values are written in: volts for the amplitudes, seconds for
        /// the times; frequencies, duty cycles, power and distortion are plain numbers.
        /// </summary>
        public static EngineeringUnit UnitOf(MeasurementKind kind)
        {
            if (kind == MeasurementKind.Period || (CategoryOf(kind) == MeasurementCategory.TimeMeasurements && kind != MeasurementKind.DutyCycle))
                return EngineeringUnit.Seconds;
            if ((kind >= MeasurementKind.PeakToPeak && kind <= MeasurementKind.TrueRms) || kind == MeasurementKind.AmplitudeAtPeak)
                return EngineeringUnit.Volts;
            return EngineeringUnit.Empty;
        }

        public static MeasurementEditViewModelBase CreateEditSettings(MeasurementKind kind, IReadOnlyList<StandInChannel> channels, StandInChannel channel)
        {
            var heading = kind.ToString();
            switch (kind)
            {
                case MeasurementKind.TotalPower:
                    return new SpectrumMeasurementEditViewModel(heading, channels, channel);
                case MeasurementKind.FrequencyAtPeak:
                case MeasurementKind.AmplitudeAtPeak:
                    return new SpectrumMeasurementWithRulersEditViewModel(heading, channels, channel);
                case MeasurementKind.TotalHarmonicDistortion:
                case MeasurementKind.SignalToNoiseRatio:
                case MeasurementKind.IntermodulationDistortion:
                    return new SpectrumMeasurementWithHarmonicsEditViewModel(heading, channels, channel);
                default:
                    var edges = kind == MeasurementKind.Frequency || kind == MeasurementKind.Period
                        || kind >= MeasurementKind.RiseTime;
                    var levels = kind == MeasurementKind.RiseTime || kind == MeasurementKind.FallTime;
                    return new MeasurementEditSettingsViewModel(heading, channels, channel, edges, levels);
            }
        }
    }
}
