using Velbebex.ViewModels.Spectrum.Options;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The timebase tab as the timebase panel holds it.
    /// </summary>
    public class TimebaseCollectionConfigOptionPanelViewModel : TimebaseCollectionConfigViewModel
    {
        public TimebaseCollectionConfigOptionPanelViewModel(TimebaseModel model, SpectrumDisplayZoomOptionViewModel spectrumDisplayZoomOptionVm, SpectrumCurrentSettingsInfoViewModel spectrumCurrentSettingsInfoVm)
            : base(model, spectrumDisplayZoomOptionVm, spectrumCurrentSettingsInfoVm)
        {
        }
    }
}
