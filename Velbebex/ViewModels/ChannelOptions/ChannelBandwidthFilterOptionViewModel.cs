using System;
using System.Collections.ObjectModel;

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

        /// <summary>
        /// The limit's name; a name that is no limit is ignored.
        /// </summary>
        public string BwFilter
        {
            get => Channel.BwFilter.ToString();
            set
            {
                if (Enum.TryParse(value, out BandwidthFilter filter) && Enum.IsDefined(typeof(BandwidthFilter), filter))
                    Channel.BwFilter = filter;
            }
        }

        public ObservableCollection<string> BwFilterChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(BandwidthFilter)));

        public bool IsAvailable => Channel.IsEnabled;
    }
}
