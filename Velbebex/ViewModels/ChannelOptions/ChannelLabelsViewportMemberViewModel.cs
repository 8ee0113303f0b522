/*
 * Builds one label view model per channel group given, in the order the enumeration yields them,
 * and disposes each when it is itself disposed.
 */
using System.Collections.Generic;
using Velbebex.Common.Types.Collections;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The channel labels viewport member: one label a channel, in the channels' order.
    /// </summary>
    public class ChannelLabelsViewportMemberViewModel : UtilityViewportViewModelBase
    {
        public ChannelLabelsViewportMemberViewModel(IEnumerable<ChannelGroupViewModel> channels)
        {
            // The enumeration is read once here; channels added later get no label.
            foreach (var channel in channels)
                ChannelsCollection.Add(new ChannelLabelInformationViewModel(channel));
        }

        public ISynchronizedCollection<ChannelLabelInformationViewModel> ChannelsCollection { get; } = new SynchronizedCollection<ChannelLabelInformationViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each label holds a subscription to its channel, released here.
                foreach (var label in ChannelsCollection)
                    label.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
