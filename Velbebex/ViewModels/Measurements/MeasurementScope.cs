namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The part of the waveform a measurement covers.
    /// </summary>
    public enum MeasurementScope
    {
        WholeTrace,
        BetweenRulers,
    }
}
