using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Adds custom probes to the probe library and deletes them. A new probe is named by the next
    /// free number and becomes the channel's probe; deleting the channel's custom probe leaves the
    /// channel on the x1 probe. Editing opens the probe editor on the channel's custom probe.
    /// </summary>
    public class ManageProbesViewModel : ViewModelBase
    {
        private readonly ChannelProbeOptionViewModel probes;
        private readonly IDisposable subscription;
        private IDisposable editorClosing;

        public ManageProbesViewModel(ChannelProbeOptionViewModel probes)
        {
            this.probes = probes;
            AddProbe = new ActionCommand(Add);
            DeleteProbe = new ActionCommand(Delete, () => EditVisible);
            EditProbeInLibrary = new ActionCommand(Edit, () => EditVisible);
            SaveLoadedProbeToLibrary = new ActionCommand(null);
            subscription = probes.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(ChannelProbeOptionViewModel.SelectedProbe))
                    return;
                RaisePropertyChanged(nameof(EditVisible));
                ((ActionCommand)DeleteProbe).RaiseCanExecuteChanged();
                ((ActionCommand)EditProbeInLibrary).RaiseCanExecuteChanged();
            });
        }

        public ICommand AddProbe { get; }

        public ICommand DeleteProbe { get; }

        public ICommand EditProbeInLibrary { get; }

        /// <summary>
        /// The open probe editor, or null.
        /// </summary>
        public ProbeEditor Editor { get; private set; }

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

        private void Edit()
        {
            var probe = probes.SelectedProbe;
            CloseEditor();
            Editor = new ProbeEditor(probe, name => probes.Library.Probes.All(p => p == probe || p.Name != name), () => probes.ProbeEdited());
            editorClosing = Editor.Lightbox.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(Editor.Lightbox.IsClosed))
                    CloseEditor();
            });
            if (VelbebexIoC.Default.IsRegistered<IDialogService>())
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(Editor.Lightbox);
        }

        private void CloseEditor()
        {
            if (Editor == null)
                return;
            editorClosing.Dispose();
            Editor.Dispose();
            Editor = null;
        }

        private void Delete()
        {
            if (probes.Library.Remove(probes.SelectedProbe))
                probes.SelectedProbe = probes.Library.Probes[0];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscription.Dispose();
                CloseEditor();
            }
            base.Dispose(disposing);
        }
    }
}
