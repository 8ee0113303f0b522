/*
 * One range item: it shows the range at its index and reports whether that index is the channel's
 * current range. Its command turns auto ranging off first and then chooses this index.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One of a channel's ranges in its range list; choosing it sets the channel to it by hand.
    /// </summary>
    public class ChannelRangeViewModel : ChannelOptionViewModelBase
    {
        private readonly int index;

        public ChannelRangeViewModel(ChannelGroupViewModel channel, int index)
            : base(channel)
        {
            this.index = index;
            Range = channel.RangeAt(index);
            SelectRange = new ActionCommand(() =>
            {
                Channel.IsAutoRange = false;
                Channel.SelectRange(this.index);
            });
            Forward(nameof(ChannelGroupViewModel.RangeIndex), nameof(Selected));
            Forward(nameof(ChannelGroupViewModel.IsAutoRange), nameof(AutoEnabled));
        }

        public Range<EngineeringNumber> Range { get; }

        /// <summary>
        /// The base class raises this again when the group's RangeIndex changes, so only the item
        /// whose index matches reports true.
        /// </summary>
        public bool Selected => Channel.RangeIndex == index;

        public bool AutoEnabled => Channel.IsAutoRange;

        public ICommand SelectRange { get; }
    }
}
