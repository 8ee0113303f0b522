using System;
using System.Windows.Input;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// A probe kind in a channel's probe list; it is selected while the channel's probe is of its
    /// kind. Choosing it opens the probes of its kind.
    /// </summary>
    public abstract class ProbeParentButtonViewModelBase : ViewModelBase
    {
        private readonly IDisposable subscription;

        protected ProbeParentButtonViewModelBase(ChannelProbeOptionViewModel owner, HardwareGroup hardwareGroup)
        {
            Owner = owner;
            HardwareGroup = hardwareGroup;
            SelectProbe = new ActionCommand(Select);
            subscription = owner.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ChannelProbeOptionViewModel.SelectedProbe))
                    OnSelectedProbeChanged();
            });
        }

        protected ChannelProbeOptionViewModel Owner { get; }

        public HardwareGroup HardwareGroup { get; }

        public ICommand SelectProbe { get; }

        public bool Selected => Owner.SelectedProbe != null && Owns(Owner.SelectedProbe);

        /// <summary>
        /// Whether the probe is of this kind.
        /// </summary>
        public abstract bool Owns(LibraryProbe probe);

        protected virtual void Select()
        {
            Owner.OpenChildren(this);
        }

        protected virtual void OnSelectedProbeChanged()
        {
            RaisePropertyChanged(nameof(Selected));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
