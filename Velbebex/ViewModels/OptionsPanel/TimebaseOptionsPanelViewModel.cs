using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.ViewModels.Timebase;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The timebase panel: its timebase tab, its sampling tab and the spectrum's axis tab, with
    /// the resource keys of their titles and icons.
    /// </summary>
    public class TimebaseOptionsPanelViewModel : TabbedOptionsPanelViewModelBase
    {
        public TimebaseOptionsPanelViewModel(TimebaseModel model)
        {
            TimebaseCollectionConfigVM = new TimebaseCollectionConfigOptionPanelViewModel(model, new SpectrumDisplayZoomOptionViewModel(), new SpectrumCurrentSettingsInfoViewModel());
            TimebaseSampleConfigVM = new TimebaseSampleConfigViewModel(model);
            SpectrumAxisConfigVM = new SpectrumAxisConfigViewModel();
        }

        public TimebaseCollectionConfigViewModel TimebaseCollectionConfigVM { get; }

        public TimebaseSampleConfigViewModel TimebaseSampleConfigVM { get; }

        public SpectrumAxisConfigViewModel SpectrumAxisConfigVM { get; }

        /// <summary>
        /// Whether the scope view, not the spectrum view, is the one shown: the only view here.
        /// </summary>
        public bool IsInScopeMode => true;

        public string OptionPanelResourceId => IsInScopeMode ? "Toolbars.TimebaseLabel" : "Spectrum.SpectrumLabel";

        public string TimebaseTabLabelResourceId => "Toolbars.TimebaseLabel";

        public string TimebaseTabIconResourceId => "IconsImages.TabIcons_TimebaseTimebase_alpha_152x72";

        public string SamplingTabTitleResourceId => "PropertiesSheet.NumSamplesLabel";

        public string SamplingTabIconResourceId => "IconsImages.TabIcons_TimebaseSamples_alpha_152x72";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TimebaseCollectionConfigVM.Dispose();
                TimebaseSampleConfigVM.Dispose();
                SpectrumAxisConfigVM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
