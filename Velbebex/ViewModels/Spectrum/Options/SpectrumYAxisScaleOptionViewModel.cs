namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The scale of the spectrum's y axis.
    /// </summary>
    public class SpectrumYAxisScaleOptionViewModel : SpectrumScaleOptionViewModelBase
    {
        public SpectrumYAxisScaleOptionViewModel() : base(SpectrumScaleOption.Log)
        {
        }
    }
}
