/*
 * Adds a peak span control to the base settings, created with each instance and disposed with it;
 * the rulers and harmonics variants add nothing more in their own code.
 */
using System.Collections.Generic;
using Velbebex.GarraRio.Channels;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// The settings of a spectrum measurement: its channel and the peak span.
    /// </summary>
    public class SpectrumMeasurementEditViewModel : MeasurementEditViewModelBase
    {
        public SpectrumMeasurementEditViewModel(string heading, IReadOnlyList<StandInChannel> channels, StandInChannel channel)
            : base(heading, channels, channel)
        {
        }

        public SpectrumPeakSpanViewModel PeakSpanVm { get; } = new SpectrumPeakSpanViewModel();

        protected override void Dispose(bool disposing)
        {
            // The peak span is owned here, so it is disposed before the base releases the choice
            // lists.
            if (disposing)
                PeakSpanVm.Dispose();
            base.Dispose(disposing);
        }
    }
}
