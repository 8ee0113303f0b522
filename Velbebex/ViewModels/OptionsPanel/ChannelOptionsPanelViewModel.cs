/*
 * Builds the four tabs of one channel's options panel over the same channel group, keeps the key
 * of the chosen tab, and re-announces the channel's name whenever the channel group reports that
 * it changed. The tabs and the property subscription are made in the constructor and released
 * together in Dispose. The channel group and probe library it is given are not disposed here.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Tabs;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of one channel, with its vertical, probes, DSP and display tabs.
    /// </summary>
    public class ChannelOptionsPanelViewModel : ViewModelBase
    {
        private readonly ChannelGroupViewModel channel;
        private readonly IDisposable subscription;
        /// <summary>
        /// Starts on the vertical tab's key. TabSelected replaces it with any string it is given,
        /// without checking it.
        /// </summary>
        private string selectedTab = "ChannelOptionsPanelVerticalTab";

        public ChannelOptionsPanelViewModel(ChannelGroupViewModel channel, ProbeLibrary probes)
        {
            this.channel = channel;
            VerticalTabViewModel = new ChannelOptionsPanelVerticalTabViewModel(channel);
            ProbesTabViewModel = new ChannelOptionsPanelProbesTabViewModel(channel, probes);
            DspTabViewModel = new ChannelOptionsPanelDspTabViewModel(channel);
            DisplayTabViewModel = new ChannelOptionsPanelDisplayTabViewModel(channel);
            TabSelected = new ActionCommand<string>(tab => SelectedTab = tab);
            // ChannelName only reads through to the channel group, so without this forwarding a
            // binding to it would keep showing the old name after a rename.
            subscription = channel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelGroupViewModel.ChannelName))
                    RaisePropertyChanged(nameof(ChannelName));
            });
        }

        public string ChannelName => channel.ChannelName;

        public ChannelOptionsPanelVerticalTabViewModel VerticalTabViewModel { get; }

        public ChannelOptionsPanelProbesTabViewModel ProbesTabViewModel { get; }

        public ChannelOptionsPanelDspTabViewModel DspTabViewModel { get; }

        public ChannelOptionsPanelDisplayTabViewModel DisplayTabViewModel { get; }

        /// <summary>
        /// Told the key of the tab the user chose.
        /// </summary>
        public ICommand TabSelected { get; }

        public string SelectedTab
        {
            get => selectedTab;
            private set => SetProperty(ref selectedTab, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscription goes first, so no ChannelName notification is forwarded while
                // the tabs are being torn down.
                subscription.Dispose();
                VerticalTabViewModel.Dispose();
                ProbesTabViewModel.Dispose();
                DspTabViewModel.Dispose();
                DisplayTabViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
