namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The scale of a spectrum axis.
    /// </summary>
    public enum SpectrumScaleOption
    {
        Linear,
        Log,
    }
}
