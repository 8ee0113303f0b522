using System;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The bandwidth limit of a channel, chosen from every limit there is.
    /// </summary>
    public class ChannelBandwidthFilterOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelBandwidthFilterOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Forward(nameof(ChannelGroupViewModel.BwFilter), nameof(BwFilter));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
        }

        public BandwidthFilter BwFilter
        {
            get => Channel.BwFilter;
            set => Channel.BwFilter = value;
        }

        public BandwidthFilter[] BwFilterChoices { get; } = (BandwidthFilter[])Enum.GetValues(typeof(BandwidthFilter));

        public bool IsAvailable => Channel.IsEnabled;
    }
}
