using System;
using System.Collections.ObjectModel;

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

        /// <summary>
        /// The mode's name; a name that is no mode is ignored.
        /// </summary>
        public string ProbeMode
        {
            get => probeMode.ToString();
            set
            {
                if (Enum.TryParse(value, out HtPickupProbeMode mode) && Enum.IsDefined(typeof(HtPickupProbeMode), mode))
                    SetProperty(ref probeMode, mode);
            }
        }

        public ObservableCollection<string> ProbeModeChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(HtPickupProbeMode)));

        /// <summary>
        /// None of the probes the stand-in engine knows is a high-tension pickup probe.
        /// </summary>
        public bool IsAvailable => false;
    }
}
