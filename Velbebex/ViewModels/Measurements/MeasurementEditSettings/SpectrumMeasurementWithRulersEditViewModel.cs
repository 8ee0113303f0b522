using System.Collections.Generic;
using Velbebex.GarraRio.Channels;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// The settings of a spectrum measurement at a peak, which the rulers can bound.
    /// </summary>
    public class SpectrumMeasurementWithRulersEditViewModel : SpectrumMeasurementEditViewModel
    {
        public SpectrumMeasurementWithRulersEditViewModel(string heading, IReadOnlyList<StandInChannel> channels, StandInChannel channel)
            : base(heading, channels, channel)
        {
        }
    }
}
