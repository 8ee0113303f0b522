using System.Collections.Generic;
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
