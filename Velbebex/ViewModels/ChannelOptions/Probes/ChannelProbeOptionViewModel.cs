using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The probe list of a channel: a row of probe kinds, each of which either is a probe or
    /// opens the probes of its kind, from the engine's probe library. The chosen probe names the
    /// channel's probe.
    /// </summary>
    public class ChannelProbeOptionViewModel : ViewModelBase
    {
        private readonly ChannelGroupViewModel channel;
        private LibraryProbe selectedProbe;

        public ChannelProbeOptionViewModel(ChannelGroupViewModel channel, ProbeLibrary library)
        {
            this.channel = channel;
            Library = library;
            var row = new ProbeGroupRowViewModel(ProbeGroup.Inputs, new ProbeParentButtonViewModelBase[]
            {
                new X1ProbeParentButtonViewModel(this),
                new BuiltInOrIntelligentProbeParentButtonViewModel(this),
                new CustomProbeParentButtonViewModel(this),
            }, new ProbeKFactorViewModel(this));
            ProbeGroupRowViewModels = new ObservableCollection<ProbeGroupRowViewModel> { row };
            Reset();
            channel.Channel.WasReset += Reset;
            ShouldDispose(Disposable.Create(() => channel.Channel.WasReset -= Reset));
        }

        public ProbeLibrary Library { get; }

        public ObservableCollection<ProbeGroupRowViewModel> ProbeGroupRowViewModels { get; }

        public LibraryProbe SelectedProbe
        {
            get => selectedProbe;
            set
            {
                if (SetProperty(ref selectedProbe, value))
                    channel.ProbeName = value?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Makes the probe the program starts with, the library's first, the channel's probe again.
        /// </summary>
        private void Reset() => SelectedProbe = Library.Probes[0];

        /// <summary>
        /// Tells the channel and the probe buttons that the chosen probe was edited.
        /// </summary>
        internal void ProbeEdited()
        {
            channel.ProbeName = selectedProbe?.Name ?? string.Empty;
            RaisePropertyChanged(nameof(SelectedProbe));
        }

        /// <summary>
        /// Shows the probes of the parent's kind below the row, one button each.
        /// </summary>
        internal void OpenChildren(ProbeParentButtonViewModelBase parent)
        {
            var children = ProbeGroupRowViewModels[0].CollapsibleViewModels;
            foreach (var child in children)
                child.Dispose();
            children.Clear();
            foreach (var probe in Library.Probes.Where(parent.Owns))
                children.Add(new ProbeChildButtonViewModel(this, probe));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var row in ProbeGroupRowViewModels)
                    row.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
