/*
 * Lists one item per range of the channel and exposes the channel's chosen range index, reading
 * and setting it through the channel group. A change of the group's RangeIndex raises Index again,
 * and each item is disposed with the list.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The list of a channel's ranges; <see cref="Index"/> is the chosen one.
    /// </summary>
    public class ChannelRangeOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelRangeOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            // Items are made for indices 0 to Count-1, so with three ranges the list holds items
            // for 0, 1 and 2, each keeping its own index.
            RangeList = new ObservableCollection<ChannelRangeViewModel>(
                Enumerable.Range(0, channel.Channel.Ranges.Count).Select(i => new ChannelRangeViewModel(channel, i)));
            Forward(nameof(ChannelGroupViewModel.RangeIndex), nameof(Index));
        }

        public ObservableCollection<ChannelRangeViewModel> RangeList { get; }

        public int Index
        {
            get => Channel.RangeIndex;
            set => Channel.SelectRange(value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var range in RangeList)
                    range.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
