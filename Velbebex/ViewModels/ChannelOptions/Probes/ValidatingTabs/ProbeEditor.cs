/*
 * Creates the four steps of the probe editor from one LibraryProbe and hands them, in order, to a
 * TabbedLightboxViewModel. While editing, a subscription copies each new unit chosen in the
 * details step into the scaling step, so its examples and its table header show that unit. On
 * finish the details, scaling and options steps write into the probe in that order, then the
 * finished callback runs; the ranges step writes nothing.
 */
using System;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The steps that edit a custom probe (details, scaling, options, ranges) as one guided flow.
    /// Finish writes them into the probe; the scaling's unit follows the details' unit.
    /// </summary>
    public class ProbeEditor : ViewModelBase
    {
        private readonly IDisposable unitChanges;

        public ProbeEditor(LibraryProbe probe, Func<string, bool> isNameFree, Action finished)
        {
            Details = new ProbeDetailsViewModel(probe, isNameFree);
            Scaling = new ProbeScalingViewModel(probe);
            Options = new ProbeOptionsViewModel(probe);
            Ranges = new ProbeRangesViewModel();
            unitChanges = Details.ProbeDetailsUnitsViewModel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ProbeDetailsUnitsViewModel.Unit))
                    Scaling.OutputUnit = Details.ProbeDetailsUnitsViewModel.Unit;
            });
            Lightbox = new TabbedLightboxViewModel(new ValidatingTabViewModelBase[] { Details, Scaling, Options, Ranges }, () =>
            {
                Details.Apply(probe);
                Scaling.Apply(probe);
                Options.Apply(probe);
                // finished runs only after all three writes, so the caller sees the probe already
                // updated.
                finished();
            });
        }

        public ProbeDetailsViewModel Details { get; }

        public ProbeScalingViewModel Scaling { get; }

        public ProbeOptionsViewModel Options { get; }

        public ProbeRangesViewModel Ranges { get; }

        public TabbedLightboxViewModel Lightbox { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The unit subscription is ended first, so no forwarding reaches the scaling step
                // while the steps are being disposed.
                unitChanges.Dispose();
                Lightbox.Dispose();
                Details.Dispose();
                Scaling.Dispose();
                Options.Dispose();
                Ranges.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
