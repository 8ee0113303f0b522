/*
 * A probe-kind button that owns each library probe that is not custom and is not the library's
 * first probe, and names an icon resource for its hardware group.
 */
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The library's built-in probes other than the x1 probe.
    /// </summary>
    public class BuiltInOrIntelligentProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public BuiltInOrIntelligentProbeParentButtonViewModel(ChannelProbeOptionViewModel owner)
            : base(owner, HardwareGroup.BuiltIn)
        {
        }

        public string IconResourceId => Helpers.Probes.HardwareGroupLocalizations.ToImageResourceString(HardwareGroup);

        /// <summary>
        /// Compared by reference against the library's first probe, the one a channel is reset to,
        /// so that probe is never listed under this kind.
        /// </summary>
        public override bool Owns(LibraryProbe probe) => !probe.IsCustom && probe != Owner.Library.Probes[0];
    }
}
