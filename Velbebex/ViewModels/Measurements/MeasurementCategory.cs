namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The group a measurement is listed under when adding one.
    /// </summary>
    public enum MeasurementCategory
    {
        BasicMeasurements,
        SpectrumMeasurements,
        AmplitudeMeasurements,
        TimeMeasurements,
    }
}
