/*
 * The details tab of the probe editor. It keeps an edited name and a units view model, and sets
 * the tab's IsValid from both. Validation runs at construction, on each name change, and whenever
 * the units view model raises IsUnitValid. The probe itself is written only in Apply, which copies
 * the name and unit into it.
 */
using System;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// The details step of the probe editor: the probe's name, which must be given and not be
    /// another probe's, and its units.
    /// </summary>
    public class ProbeDetailsViewModel : ValidatingTabViewModelBase
    {
        /// <summary>
        /// As built by the probe manager, this is true when no probe other than the edited one has
        /// the name, so keeping the probe's own name stays valid.
        /// </summary>
        private readonly Func<string, bool> isNameFree;
        private readonly IDisposable unitChanges;
        private string name;

        public ProbeDetailsViewModel(LibraryProbe probe, Func<string, bool> isNameFree)
            : base("Probes.Details", "IconsImages.Probes_Details")
        {
            this.isNameFree = isNameFree;
            name = probe.Name;
            ProbeDetailsUnitsViewModel = new ProbeDetailsUnitsViewModel(probe.Unit);
            unitChanges = ProbeDetailsUnitsViewModel.WhenPropertyChanged.Subscribe(changed =>
            {
                // The units view model raises IsUnitValid on every change of the unit, even when
                // validity stays the same, so this revalidates after each unit edit.
                if (changed == nameof(ProbeDetailsUnitsViewModel.IsUnitValid))
                    Validate();
            });
            Validate();
        }

        public ProbeDetailsUnitsViewModel ProbeDetailsUnitsViewModel { get; }

        public string Name
        {
            get => name;
            set
            {
                // Null is stored as empty, which IsNameValid rejects.
                if (SetProperty(ref name, value ?? string.Empty))
                    Validate();
            }
        }

        /// <summary>
        /// A name of only whitespace, such as two spaces, fails before the callback is asked.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrWhiteSpace(name) && isNameFree(name);

        /// <summary>
        /// Writes the name and unit into the probe.
        /// </summary>
        public void Apply(LibraryProbe probe)
        {
            probe.Name = name;
            probe.Unit = ProbeDetailsUnitsViewModel.Unit;
        }

        private void Validate()
        {
            RaisePropertyChanged(nameof(IsNameValid));
            IsValid = IsNameValid && ProbeDetailsUnitsViewModel.IsUnitValid;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                unitChanges.Dispose();
                ProbeDetailsUnitsViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
