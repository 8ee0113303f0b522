using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Adds custom probes to the probe library and deletes them. A new probe is named by the next
    /// free number and becomes the channel's probe; deleting the channel's custom probe leaves the
    /// channel on the x1 probe.
    /// </summary>
    public class ManageProbesViewModel : ViewModelBase
    {
        private readonly ChannelProbeOptionViewModel probes;
        private readonly IDisposable subscription;

        public ManageProbesViewModel(ChannelProbeOptionViewModel probes)
        {
            this.probes = probes;
            AddProbe = new ActionCommand(Add);
            DeleteProbe = new ActionCommand(Delete, () => EditVisible);
            EditProbeInLibrary = new ActionCommand(null);
            SaveLoadedProbeToLibrary = new ActionCommand(null);
            subscription = probes.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelProbeOptionViewModel.SelectedProbe))
                    RaisePropertyChanged(nameof(EditVisible));
            });
        }

        public ICommand AddProbe { get; }

        public ICommand DeleteProbe { get; }

        /// <summary>
        /// Opens the probe editor, which the first commit does not hold: it never runs.
        /// </summary>
        public ICommand EditProbeInLibrary { get; }

        /// <summary>
        /// Saves a probe that came with a loaded file; the stand-in engine loads none.
        /// </summary>
        public ICommand SaveLoadedProbeToLibrary { get; }

        public bool EditVisible => probes.SelectedProbe != null && probes.SelectedProbe.IsCustom;

        public bool SaveVisible => false;

        private void Add()
        {
            var library = probes.Library;
            var number = 1;
            while (library.Probes.Any(p => p.Name == number.ToString(CultureInfo.CurrentCulture)))
                number++;
            var probe = new LibraryProbe(number.ToString(CultureInfo.CurrentCulture), 1, true);
            library.Add(probe);
            probes.SelectedProbe = probe;
        }

        private void Delete()
        {
            if (probes.Library.Remove(probes.SelectedProbe))
                probes.SelectedProbe = probes.Library.Probes[0];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
