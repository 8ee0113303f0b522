using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// An x1 probe that reports itself to the device. The stand-in engine's library holds none,
    /// so no channel lists this kind.
    /// </summary>
    public class IntelligentX1ProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public IntelligentX1ProbeParentButtonViewModel(ChannelProbeOptionViewModel owner)
            : base(owner, HardwareGroup.X1)
        {
        }

        public string IconResourceId => Helpers.Probes.HardwareGroupLocalizations.ToImageResourceString(HardwareGroup);

        public override bool Owns(LibraryProbe probe) => false;
    }
}
