namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// How successive spectra are combined on the y axis.
    /// </summary>
    public enum SpectrumYAxisDisplayMode
    {
        Magnitude,
        Average,
        PeakHold,
    }
}
