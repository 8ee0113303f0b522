using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The custom probes of the library; it names the chosen one while one is the channel's probe.
    /// </summary>
    public class CustomProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        public CustomProbeParentButtonViewModel(ChannelProbeOptionViewModel owner)
            : base(owner, HardwareGroup.Custom)
        {
        }

        public string CustomProbeName => Selected ? Owner.SelectedProbe.Name : string.Empty;

        public override bool Owns(LibraryProbe probe) => probe.IsCustom;

        protected override void OnSelectedProbeChanged()
        {
            base.OnSelectedProbeChanged();
            RaisePropertyChanged(nameof(CustomProbeName));
        }
    }
}
