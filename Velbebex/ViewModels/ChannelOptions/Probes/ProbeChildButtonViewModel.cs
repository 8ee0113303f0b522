/*
 * One button per probe of an opened kind. Its command makes the probe the owner's selected probe.
 * It listens to the owner so that Selected is raised again whenever the selected probe changes.
 * The owner disposes these buttons when it opens another kind, which ends the subscription.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// One probe of an opened kind; choosing it makes it the channel's probe.
    /// </summary>
    public class ProbeChildButtonViewModel : ViewModelBase
    {
        private readonly ChannelProbeOptionViewModel owner;
        private readonly LibraryProbe probe;
        private readonly IDisposable subscription;

        public ProbeChildButtonViewModel(ChannelProbeOptionViewModel owner, LibraryProbe probe)
        {
            this.owner = owner;
            this.probe = probe;
            SelectProbe = new ActionCommand(() => owner.SelectedProbe = probe);
            subscription = owner.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelProbeOptionViewModel.SelectedProbe))
                    RaisePropertyChanged(nameof(Selected));
            });
        }

        public string ProbeName => probe.Name;

        public ICommand SelectProbe { get; }

        /// <summary>
        /// A reference comparison: only the button that holds the very probe object selected
        /// reports true, even when another probe has the same name.
        /// </summary>
        public bool Selected => owner.SelectedProbe == probe;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
