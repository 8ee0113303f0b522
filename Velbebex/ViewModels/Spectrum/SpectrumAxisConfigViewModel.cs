/*
 * Owns the five spectrum axis option view models and keeps their IsEnabled flags in step with the
 * two axis scales. It listens to both scale options' property changes, filtered to ScaleOption,
 * and recomputes the flags on each one. The subscription is held until disposal, which also
 * disposes every option.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;

namespace Velbebex.ViewModels.Spectrum
{
    /// <summary>
    /// The spectrum axis options. The logarithmic unit applies only to a logarithmic y axis, and
    /// the number of decades only while either axis is logarithmic.
    /// </summary>
    public class SpectrumAxisConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the one subscription so that Dispose can end it.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public SpectrumAxisConfigViewModel()
        {
            // The option properties are initialised before this body runs, so both scale view
            // models exist here. A change to CurrentScaleOption alone would not pass the filter;
            // the base class raises ScaleOption after each real change.
            subscriptions.Add(SpectrumYAxisScaleOptionVm.WhenPropertyChanged
                .Merge(SpectrumXAxisScaleOptionVm.WhenPropertyChanged)
                .Where(p => p == nameof(SpectrumScaleOptionViewModelBase.ScaleOption))
                .Subscribe(_ => UpdateEnabled()));
            // Sets the flags once for the starting scales, because the subscription reacts only to
            // later changes. A Log y axis and a Linear x axis enable both the unit and the
            // decades.
            UpdateEnabled();
        }

        public SpectrumYAxisDisplayModeOptionViewModel SpectrumYAxisDisplayModeOptionVm { get; } = new SpectrumYAxisDisplayModeOptionViewModel();

        public SpectrumYAxisScaleOptionViewModel SpectrumYAxisScaleOptionVm { get; } = new SpectrumYAxisScaleOptionViewModel();

        public SpectrumLogarithmicUnitOptionViewModel SpectrumLogarithmicUnitOptionVm { get; } = new SpectrumLogarithmicUnitOptionViewModel();

        public SpectrumXAxisScaleOptionViewModel SpectrumXAxisScaleOptionVm { get; } = new SpectrumXAxisScaleOptionViewModel();

        public SpectrumNumberOfDecadesOptionViewModel SpectrumNumberOfDecadesOptionVm { get; } = new SpectrumNumberOfDecadesOptionViewModel();

        private void UpdateEnabled()
        {
            // For example, a Linear y axis with a Log x axis disables the unit and keeps the
            // decades enabled; with both axes Linear, both are disabled.
            var logY = SpectrumYAxisScaleOptionVm.ScaleOption == SpectrumScaleOption.Log;
            SpectrumLogarithmicUnitOptionVm.IsEnabled = logY;
            SpectrumNumberOfDecadesOptionVm.IsEnabled = logY || SpectrumXAxisScaleOptionVm.ScaleOption == SpectrumScaleOption.Log;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscription ends first, so no scale change can reach UpdateEnabled while
                // the options are being disposed.
                subscriptions.Dispose();
                SpectrumYAxisDisplayModeOptionVm.Dispose();
                SpectrumYAxisScaleOptionVm.Dispose();
                SpectrumLogarithmicUnitOptionVm.Dispose();
                SpectrumXAxisScaleOptionVm.Dispose();
                SpectrumNumberOfDecadesOptionVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
