/*
 * Builds the timebase, sampling and spectrum axis tabs over one timebase model and exposes the
 * resource keys by which the panel's titles and icons are looked up. The heading key depends on
 * whether the model is in scope mode. So the panel listens to the model's Changed event,
 * re-announces the two properties that read it, and unhooks in Dispose before disposing the tabs.
 */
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
        private readonly TimebaseModel model;

        public TimebaseOptionsPanelViewModel(TimebaseModel model)
        {
            this.model = model;
            // The model holds this handler, and with it the panel, until Dispose removes it.
            model.Changed += OnModelChanged;
            TimebaseCollectionConfigVM = new TimebaseCollectionConfigOptionPanelViewModel(model, new SpectrumDisplayZoomOptionViewModel(), new SpectrumCurrentSettingsInfoViewModel());
            TimebaseSampleConfigVM = new TimebaseSampleConfigViewModel(model);
            SpectrumAxisConfigVM = new SpectrumAxisConfigViewModel();
        }

        public TimebaseCollectionConfigViewModel TimebaseCollectionConfigVM { get; }

        public TimebaseSampleConfigViewModel TimebaseSampleConfigVM { get; }

        public SpectrumAxisConfigViewModel SpectrumAxisConfigVM { get; }

        public bool IsInScopeMode => model.ScopeIsSelected;

        /// <summary>
        /// With ScopeIsSelected true this gives Toolbars.TimebaseLabel, and with it false it gives
        /// Spectrum.SpectrumLabel.
        /// </summary>
        public string OptionPanelResourceId => IsInScopeMode ? "Toolbars.TimebaseLabel" : "Spectrum.SpectrumLabel";

        /// <summary>
        /// These keys are constants, so unlike the two properties above they need no change
        /// notification.
        /// </summary>
        public string TimebaseTabLabelResourceId => "Toolbars.TimebaseLabel";

        public string TimebaseTabIconResourceId => "IconsImages.TabIcons_TimebaseTimebase_alpha_152x72";

        public string SamplingTabTitleResourceId => "PropertiesSheet.NumSamplesLabel";

        public string SamplingTabIconResourceId => "IconsImages.TabIcons_TimebaseSamples_alpha_152x72";

        private void OnModelChanged()
        {
            RaisePropertyChanged(nameof(IsInScopeMode));
            RaisePropertyChanged(nameof(OptionPanelResourceId));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                model.Changed -= OnModelChanged;
                TimebaseCollectionConfigVM.Dispose();
                TimebaseSampleConfigVM.Dispose();
                SpectrumAxisConfigVM.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
