namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The measurements that can be added, in the order they are listed. Each name's group and
    /// settings come from <see cref="MeasurementDefinitions"/>.
    /// </summary>
    public enum MeasurementKind
    {
        Frequency,
        Period,
        PeakToPeak,
        DcAverage,
        AcRms,
        Maximum,
        Minimum,
        TrueRms,
        RiseTime,
        FallTime,
        DutyCycle,
        HighPulseWidth,
        LowPulseWidth,
        TotalPower,
        FrequencyAtPeak,
        AmplitudeAtPeak,
        TotalHarmonicDistortion,
        SignalToNoiseRatio,
        IntermodulationDistortion,
    }
}
