/*
 * Passes a channel's draw colour between its options panel and the channel group, which holds it,
 * so a colour set on either side shows on both.
 */
using Velbebex.Common.Types.Drawing;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The colour a channel is drawn in.
    /// </summary>
    public class ChannelColourViewModel : ChannelOptionViewModelBase
    {
        public ChannelColourViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Forward(nameof(ChannelGroupViewModel.Color), nameof(Colour));
        }

        public Color Colour
        {
            get => Channel.Color;
            set => Channel.Color = value;
        }
    }
}
