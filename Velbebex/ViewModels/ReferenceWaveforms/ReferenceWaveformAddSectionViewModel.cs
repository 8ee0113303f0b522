/*
 * Fills AddButtons with one data-source button per channel, in the collection's order, followed by
 * a single file button. Channels added later are inserted at Count - 1, just before the file
 * button, so the file button stays last. Only Add actions of the channel collection are handled.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The add section: a button for each input channel, then one for a file.
    /// </summary>
    public class ReferenceWaveformAddSectionViewModel : ViewModelBase
    {
        public ReferenceWaveformAddSectionViewModel(ObservableCollection<ChannelOptionsViewModel> channels, ReferenceWaveformListViewModel references)
        {
            foreach (var channel in channels)
                AddButtons.Add(new ReferenceWaveformAddDataSourceButtonViewModel(channel.ChannelGroupViewModel, references));
            AddButtons.Add(new ReferenceWaveformAddFileButtonViewModel(references));
            channels.CollectionChanged += (sender, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Add)
                    return;
                // For example, with channels A, B and C the list is A, B, C, File; adding D
                // inserts it at index 3, giving A, B, C, D, File.
                foreach (ChannelOptionsViewModel channel in e.NewItems)
                    AddButtons.Insert(AddButtons.Count - 1, new ReferenceWaveformAddDataSourceButtonViewModel(channel.ChannelGroupViewModel, references));
            };
        }

        public ObservableCollection<AddButtonViewModelBase> AddButtons { get; } = new ObservableCollection<AddButtonViewModelBase>();

        /// <summary>
        /// Resolved from the container on every read rather than stored.
        /// </summary>
        public ISynchronizer Synchronizer => VelbebexIoC.Default.Resolve<ISynchronizer>();
    }
}
