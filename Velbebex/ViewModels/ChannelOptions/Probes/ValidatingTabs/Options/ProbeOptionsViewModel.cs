/*
 * Builds the options step from a LibraryProbe: a filter chooser and a cut-off editor, with the
 * cut-off enabled only while the chosen filter is HighPass. A subscription to the chooser's
 * property changes keeps that rule after each new choice. Apply copies the chosen filter and the
 * cut-off back into a probe, and Dispose ends the subscription before disposing both children.
 */
using System;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// The options step of the probe editor: the software filter the probe applies and the
    /// cut-off of its high-pass filter, which is set only while that filter is chosen.
    /// </summary>
    public class ProbeOptionsViewModel : ValidatingTabViewModelBase
    {
        private readonly IDisposable filterChanges;

        public ProbeOptionsViewModel(LibraryProbe probe)
            : base("Probes.Options", "IconsImages.Probes_Options")
        {
            SoftwareFilterSelectionOptionViewModel = new SoftwareFilterSelectionOptionViewModel(probe.SoftwareFilter);
            ProbeOptionsLowCutoffFrequencyViewModel = new ProbeOptionsLowCutoffFrequencyViewModel(probe.LowCutoff);
            // Enabled is set from the probe before the subscription starts, since the subscription
            // reacts only to later changes of Selected.
            ProbeOptionsLowCutoffFrequencyViewModel.Enabled = probe.SoftwareFilter == ProbeSoftwareFilter.HighPass;
            filterChanges = SoftwareFilterSelectionOptionViewModel.WhenPropertyChanged.Subscribe(name =>
            {
                // Other property names from the chooser are ignored; only a change of Selected can
                // change whether the cut-off applies.
                if (name == nameof(SoftwareFilterSelectionOptionViewModel.Selected))
                    ProbeOptionsLowCutoffFrequencyViewModel.Enabled = SoftwareFilterSelectionOptionViewModel.Selected == ProbeSoftwareFilter.HighPass;
            });
        }

        public SoftwareFilterSelectionOptionViewModel SoftwareFilterSelectionOptionViewModel { get; }

        public ProbeOptionsLowCutoffFrequencyViewModel ProbeOptionsLowCutoffFrequencyViewModel { get; }

        public void Apply(LibraryProbe probe)
        {
            probe.SoftwareFilter = SoftwareFilterSelectionOptionViewModel.Selected;
            // The cut-off is written even when the filter is not HighPass, so the probe keeps the
            // last value shown.
            probe.LowCutoff = ProbeOptionsLowCutoffFrequencyViewModel.Threshold.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                filterChanges.Dispose();
                SoftwareFilterSelectionOptionViewModel.Dispose();
                ProbeOptionsLowCutoffFrequencyViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
