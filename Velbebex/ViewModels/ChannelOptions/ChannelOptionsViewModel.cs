/*
 * Builds, for one input channel, the channel group shown in the properties sheet and the options
 * panel that belongs to it, and keeps the group's open flag in step with the shared options panel.
 * The group's open action shows this panel in the shared panel. A subscription to that panel's
 * property changes then sets IsPanelOpen true only while its current option is this panel, so
 * showing another panel clears it. Disposal ends the subscription before disposing the panel and
 * the group it reads.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Channels;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// One input channel in the properties sheet: its channel group, and the options panel the
    /// group opens in the main window's options panel.
    /// </summary>
    public class ChannelOptionsViewModel : ViewModelBase
    {
        private readonly OptionsPanelViewModel optionsPanel;
        private readonly IDisposable subscription;

        public ChannelOptionsViewModel(StandInChannel channel, ProbeLibrary probes, OptionsPanelViewModel optionsPanel)
        {
            this.optionsPanel = optionsPanel;
            var argb = channel.Argb;
            // The packed value is split into four bytes, alpha first, then red, green and blue;
            // for example 0xFF3366CC gives alpha 255, red 51, green 102 and blue 204.
            var colour = Color.FromArgb((int)(argb >> 24), (int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)(argb & 0xFF));
            // The open action reads PanelViewModel only when it runs, after the next line has set
            // it, so the group can be built before the panel.
            ChannelGroupViewModel = new ChannelGroupViewModel(channel, colour, () => optionsPanel.Show(PanelViewModel));
            PanelViewModel = new ChannelOptionsPanelViewModel(ChannelGroupViewModel, probes);
            subscription = optionsPanel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(OptionsPanelViewModel.CurrentOption))
                    ChannelGroupViewModel.IsPanelOpen = optionsPanel.CurrentOption == PanelViewModel;
            });
        }

        public ChannelGroupViewModel ChannelGroupViewModel { get; }

        public ChannelOptionsPanelViewModel PanelViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscription.Dispose();
                PanelViewModel.Dispose();
                ChannelGroupViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
