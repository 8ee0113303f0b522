using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// A channel of the probe mismatch dialog: the probe expected of it and the probe it has,
    /// which can be chosen here from the channel's probe list. The probes' names are shown as
    /// their resource ids. The state compares the two: the same probe matches; a probe of
    /// another unit is incompatible; any other probe is a mismatch; a channel without a probe has
    /// none available.
    /// </summary>
    public class ProbeMismatchItemViewModel : ViewModelBase
    {
        private const string ProbeImageResourceId = "IconsImages.Probes_HardwareGroup";
        private readonly ChannelGroupViewModel channel;
        private readonly LibraryProbe expected;
        private readonly IDisposable probeChanges;
        private readonly IDisposable channelChanges;
        private bool popupCloseEventSource;

        public ProbeMismatchItemViewModel(ChannelGroupViewModel channel, ChannelProbeOptionViewModel probes, LibraryProbe expected, bool expectedChannelEnabled)
        {
            this.channel = channel;
            this.expected = expected;
            ChannelProbeOptionViewModel = probes;
            ExpectedChannelEnabled = expectedChannelEnabled;
            probeChanges = probes.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(ChannelProbeOptionViewModel.SelectedProbe))
                    return;
                RaisePropertyChanged(nameof(ActualLongNameResourceId));
                RaisePropertyChanged(nameof(ActualAvailable));
                RaisePropertyChanged(nameof(State));
                PopupCloseEventSource = !popupCloseEventSource;
            });
            channelChanges = channel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelGroupViewModel.IsEnabled))
                {
                    RaisePropertyChanged(nameof(ActualChannelEnabled));
                    RaisePropertyChanged(nameof(Enabled));
                }
                else if (name == nameof(ChannelGroupViewModel.Color))
                    RaisePropertyChanged(nameof(Color));
            });
        }

        public ChannelProbeOptionViewModel ChannelProbeOptionViewModel { get; }

        public string Channel => channel.ChannelName;

        public Color Color => channel.Color;

        public string ExpectedLongNameResourceId => expected?.Name;

        public string ExpectedImageResourceId => ProbeImageResourceId;

        public string ActualLongNameResourceId => Actual?.Name;

        public string ActualImageResourceId => ProbeImageResourceId;

        public bool ExpectedChannelEnabled { get; }

        public bool ExpectedAvailable => expected != null;

        public bool ActualChannelEnabled => channel.IsEnabled;

        public bool ActualAvailable => Actual != null;

        /// <summary>
        /// The actual probe can be chosen while the channel is on.
        /// </summary>
        public bool Enabled => channel.IsEnabled;

        /// <summary>
        /// Flips each time a probe is chosen, which closes the probe list.
        /// </summary>
        public bool PopupCloseEventSource
        {
            get => popupCloseEventSource;
            private set => SetProperty(ref popupCloseEventSource, value);
        }

        public ProbeMatchItemState State
        {
            get
            {
                var actual = Actual;
                if (actual == null)
                    return ProbeMatchItemState.NotAvailable;
                if (expected == null)
                    return ProbeMatchItemState.Undefined;
                if (actual == expected)
                    return ProbeMatchItemState.Match;
                return actual.Unit != expected.Unit ? ProbeMatchItemState.Incompatible : ProbeMatchItemState.Mismatch;
            }
        }

        private LibraryProbe Actual => ChannelProbeOptionViewModel.SelectedProbe;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                probeChanges.Dispose();
                channelChanges.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
