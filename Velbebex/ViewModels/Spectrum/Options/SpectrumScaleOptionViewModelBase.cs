/*
 * Holds one axis's scale, which the subclass gives at construction, and lets a view choose it by
 * name from the enum's names. A name that is not exactly one of them leaves the scale as it is.
 */
using System.Collections.ObjectModel;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The scale of one spectrum axis, linear or logarithmic.
    /// </summary>
    public abstract class SpectrumScaleOptionViewModelBase : SpectrumOptionViewModelBase
    {
        private SpectrumScaleOption scaleOption;

        protected SpectrumScaleOptionViewModelBase(SpectrumScaleOption scaleOption)
        {
            this.scaleOption = scaleOption;
        }

        public ObservableCollection<string> ScaleOptionsCollection { get; } = EnumChoice.Names<SpectrumScaleOption>();

        public SpectrumScaleOption ScaleOption => scaleOption;

        public string CurrentScaleOption
        {
            get => scaleOption.ToString();
            set
            {
                // ScaleOption is also raised after a real change because
                // SpectrumAxisConfigViewModel filters on that name to update which options are
                // enabled.
                if (SetProperty(ref scaleOption, EnumChoice.Parse(value, scaleOption)))
                    RaisePropertyChanged(nameof(ScaleOption));
            }
        }
    }
}
