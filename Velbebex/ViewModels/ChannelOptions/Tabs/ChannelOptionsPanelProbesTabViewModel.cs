/*
 * Assembles the probes tab from three parts, all created, owned and disposed together by this tab:
 * a connect-probe option, the channel's probe option built from the channel group and the probe
 * library, and a probe-management view model that works on that probe option.
 */
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The probes tab of a channel's panel: the connected probe, the probe list and the probe
    /// library's management.
    /// </summary>
    public class ChannelOptionsPanelProbesTabViewModel : TabHasScrollbarViewModelBase
    {
        public ChannelOptionsPanelProbesTabViewModel(ChannelGroupViewModel channel, ProbeLibrary library)
        {
            VelbebexConnectProbeViewModel = new VelbebexConnectProbeOptionViewModel();
            ProbeOptionViewModel = new ChannelProbeOptionViewModel(channel, library);
            // ProbeOptionViewModel must already be assigned here, so this line has to stay after
            // the one above.
            ManageProbesViewModel = new ManageProbesViewModel(ProbeOptionViewModel);
        }

        public VelbebexConnectProbeOptionViewModel VelbebexConnectProbeViewModel { get; }

        public ChannelProbeOptionViewModel ProbeOptionViewModel { get; }

        public ManageProbesViewModel ManageProbesViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposal runs in reverse order of creation, so the manager goes before the probe
                // option it was given.
                ManageProbesViewModel.Dispose();
                ProbeOptionViewModel.Dispose();
                VelbebexConnectProbeViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
