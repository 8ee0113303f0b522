/*
 * Owns an equation editor and a table editor for one probe, plus a flag that tells which one is
 * shown; the table is shown first when the probe already has a scaling table. IsValid mirrors the
 * shown editor's validity and is recomputed on any property change of either editor and on each
 * switch. Apply writes only the shown editor into the probe. OutputUnit passes a unit to both
 * editors, so switching never shows an old unit.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The scaling step of the probe editor: the probe scales by an equation or by a table, one
    /// of which is shown and chosen; the step is valid when the shown one is.
    /// </summary>
    public class ProbeScalingViewModel : ValidatingTabViewModelBase
    {
        private readonly IDisposable equationChanges;
        private readonly IDisposable tableChanges;
        private bool tableVisible;

        public ProbeScalingViewModel(LibraryProbe probe)
            : base("Probes.Scaling", "IconsImages.Probes_Scaling")
        {
            ProbesScalingEquationViewModel = new ProbesScalingEquationViewModel(probe);
            ProbesScalingTableViewModel = new ProbesScalingTableViewModel(probe);
            tableVisible = probe.ScalingTable != null;
            ShowEquationCommand = new ActionCommand(() => SetTableVisible(false));
            ShowTableCommand = new ActionCommand(() => SetTableVisible(true));
            // The property name is ignored: any change of either editor may alter validity, and a
            // change in the hidden editor does no harm because Validate reads only the shown one.
            equationChanges = ProbesScalingEquationViewModel.WhenPropertyChanged.Subscribe(_ => Validate());
            tableChanges = ProbesScalingTableViewModel.WhenPropertyChanged.Subscribe(_ => Validate());
            // Validate runs once here so that IsValid is right before any edit happens.
            Validate();
        }

        public ProbesScalingEquationViewModel ProbesScalingEquationViewModel { get; }

        public ProbesScalingTableViewModel ProbesScalingTableViewModel { get; }

        public bool EquationVisible => !tableVisible;

        public bool TableVisible => tableVisible;

        public ICommand ShowEquationCommand { get; }

        public ICommand ShowTableCommand { get; }

        /// <summary>
        /// The unit the scaling gives, which the details step chooses.
        /// </summary>
        public string OutputUnit
        {
            set
            {
                ProbesScalingEquationViewModel.OutputUnit = value;
                ProbesScalingTableViewModel.OutputUnit = value;
            }
        }

        public void Apply(LibraryProbe probe)
        {
            // The equation's Apply clears the probe's ScalingTable while the table's Apply
            // replaces it, so the editor shown at finish decides which scaling the probe ends up
            // with.
            if (tableVisible)
                ProbesScalingTableViewModel.Apply(probe);
            else
                ProbesScalingEquationViewModel.Apply(probe);
        }

        private void SetTableVisible(bool visible)
        {
            // SetProperty raises TableVisible. EquationVisible is its negation and has no field of
            // its own, so it is raised by hand below. An unchanged flag skips both notifications
            // and the revalidation.
            if (!SetProperty(ref tableVisible, visible, nameof(TableVisible)))
                return;
            RaisePropertyChanged(nameof(EquationVisible));
            Validate();
        }

        private void Validate() => IsValid = tableVisible ? ProbesScalingTableViewModel.IsTableValid : ProbesScalingEquationViewModel.IsValid;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                equationChanges.Dispose();
                tableChanges.Dispose();
                ProbesScalingEquationViewModel.Dispose();
                ProbesScalingTableViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
