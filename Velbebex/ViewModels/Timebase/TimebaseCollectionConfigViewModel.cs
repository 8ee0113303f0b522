using System.Collections.Generic;
using Velbebex.Common.Types.Engineering;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.ViewModels.Timebase.Options;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The timebase tab: the times per division to pick from, the one picked, and the summaries
    /// of the scope's and the spectrum's settings.
    /// </summary>
    public class TimebaseCollectionConfigViewModel : TimebaseViewModelBase
    {
        public TimebaseCollectionConfigViewModel(TimebaseModel model, SpectrumDisplayZoomOptionViewModel spectrumDisplayZoomOptionVm, SpectrumCurrentSettingsInfoViewModel spectrumCurrentSettingsInfoVm)
            : base(model)
        {
            TimebaseCurrentSettingsInfoVm = new TimebaseCurrentSettingsInfoViewModel(model);
            SpectrumDisplayZoomOptionVm = spectrumDisplayZoomOptionVm;
            SpectrumCurrentSettingsInfoVm = spectrumCurrentSettingsInfoVm;
            UpdateSpectrumInfo();
            Model.Changed += UpdateSpectrumInfo;
        }

        public IList<EngineeringNumber> Choices => Model.Choices;

        public EngineeringNumber Current
        {
            get => Model.TimePerDivision;
            set => Model.TimePerDivision = value;
        }

        public bool IsAvailable => true;

        public bool ScopeIsSelected => Model.ScopeIsSelected;

        public TimebaseCurrentSettingsInfoViewModel TimebaseCurrentSettingsInfoVm { get; }

        public SpectrumDisplayZoomOptionViewModel SpectrumDisplayZoomOptionVm { get; }

        public SpectrumCurrentSettingsInfoViewModel SpectrumCurrentSettingsInfoVm { get; }

        /// <summary>
        /// The spectrum spans up to half the sample rate, in the bins the engine is set to.
        /// </summary>
        private void UpdateSpectrumInfo()
        {
            SpectrumCurrentSettingsInfoVm.Update(Model.Engine.SampleRate / 2, (int)Model.Engine.SpectrumBins, Model.Engine.CollectionTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.Changed -= UpdateSpectrumInfo;
                TimebaseCurrentSettingsInfoVm.Dispose();
                SpectrumDisplayZoomOptionVm.Dispose();
                SpectrumCurrentSettingsInfoVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
