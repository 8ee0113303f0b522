namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The scale of the spectrum's x (frequency) axis.
    /// </summary>
    public class SpectrumXAxisScaleOptionViewModel : SpectrumScaleOptionViewModelBase
    {
        public SpectrumXAxisScaleOptionViewModel() : base(SpectrumScaleOption.Linear)
        {
        }
    }
}
