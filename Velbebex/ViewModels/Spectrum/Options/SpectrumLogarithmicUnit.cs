namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The unit of a logarithmic y axis; dBm and the arbitrary dB take a reference value.
    /// </summary>
    public enum SpectrumLogarithmicUnit
    {
        DbV,
        DbU,
        Dbm,
        ArbitraryDb,
    }
}
