namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The name of a channel as its panel edits it; an empty name is not taken.
    /// </summary>
    public class ChannelNameViewModel : ChannelOptionViewModelBase
    {
        public ChannelNameViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Forward(nameof(ChannelGroupViewModel.ChannelName), nameof(Name));
        }

        public string Name
        {
            get => Channel.ChannelName;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    RaisePropertyChanged();
                    return;
                }
                Channel.ChannelName = value.Trim();
            }
        }
    }
}
