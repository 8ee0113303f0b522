namespace Velbebex.Interfaces.Measurements
{
    /// <summary>
    /// The kind of view a measurement is taken on: the scope's time view or the spectrum.
    /// </summary>
    public enum MeasurementTypes
    {
        Scope,
        Spectrum,
    }
}
