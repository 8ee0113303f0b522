/*
 * Links an add button to one input channel. The button has data while the channel's IsEnabled is
 * true, its caption follows ChannelName, and Create adds a StoredWaveform, taken from the channel
 * by name, to the shared reference list. One subscription to the channel's property changes keeps
 * both in step and is released on Dispose.
 */
using System;
using Velbebex.GarraRio;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// Makes a reference waveform from the last capture of an input channel; it has data while
    /// the channel is on.
    /// </summary>
    public class ReferenceWaveformAddDataSourceButtonViewModel : AddButtonViewModelBase
    {
        private readonly ChannelGroupViewModel channel;
        private readonly IDisposable changes;

        public ReferenceWaveformAddDataSourceButtonViewModel(ChannelGroupViewModel channel, ReferenceWaveformListViewModel references)
            : base(references)
        {
            this.channel = channel;
            // Seeded from the channel's current state, so the command's enabled check is right
            // before any change arrives.
            IsDataAvailable = channel.IsEnabled;
            changes = channel.WhenPropertyChanged.Subscribe(name =>
            {
                // Other property names are ignored.
                if (name == nameof(ChannelGroupViewModel.IsEnabled))
                    IsDataAvailable = channel.IsEnabled;
                else if (name == nameof(ChannelGroupViewModel.ChannelName))
                    RaisePropertyChanged(nameof(Name));
            });
        }

        public override string Name => channel.ChannelName;

        protected override void Create()
        {
            // The name is read when the button is clicked, so a renamed channel is looked up by
            // its current name.
            References.Add(StoredWaveform.FromChannel(channel.ChannelName));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
