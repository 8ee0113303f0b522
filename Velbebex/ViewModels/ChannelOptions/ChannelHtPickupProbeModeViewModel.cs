using System;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The mode of a high-tension pickup probe; there is a mode to choose only while such a
    /// probe is the channel's probe.
    /// </summary>
    public class ChannelHtPickupProbeModeViewModel : ChannelOptionViewModelBase
    {
        private HtPickupProbeMode probeMode;

        public ChannelHtPickupProbeModeViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
        }

        public HtPickupProbeMode ProbeMode
        {
            get => probeMode;
            set => SetProperty(ref probeMode, value);
        }

        public HtPickupProbeMode[] ProbeModeChoices { get; } = (HtPickupProbeMode[])Enum.GetValues(typeof(HtPickupProbeMode));

        /// <summary>
        /// None of the probes the stand-in engine knows is a high-tension pickup probe.
        /// </summary>
        public bool IsAvailable => false;
    }
}
