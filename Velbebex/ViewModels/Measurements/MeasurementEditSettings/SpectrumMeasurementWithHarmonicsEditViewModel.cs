using System.Collections.Generic;
using Velbebex.GarraRio.Channels;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// The settings of a harmonic or interference measurement of the spectrum.
    /// </summary>
    public class SpectrumMeasurementWithHarmonicsEditViewModel : SpectrumMeasurementEditViewModel
    {
        public SpectrumMeasurementWithHarmonicsEditViewModel(string heading, IReadOnlyList<StandInChannel> channels, StandInChannel channel)
            : base(heading, channels, channel)
        {
        }
    }
}
