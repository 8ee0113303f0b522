using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The x1 probe: choosing it makes it the channel's probe at once.
    /// </summary>
    public class X1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public X1ProbeParentButtonViewModel(ChannelProbeOptionViewModel owner)
            : base(owner, HardwareGroup.X1)
        {
        }

        public override bool Owns(LibraryProbe probe) => probe == Owner.Library.Probes[0];

        protected override void Select()
        {
            base.Select();
            Owner.SelectedProbe = Owner.Library.Probes[0];
        }
    }
}
