using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The custom probes of the library; it names the chosen one while one is the channel's probe.
    /// </summary>
    public class CustomProbeParentButtonViewModel : ProbeParentButtonViewModelBase
    {
        private string shownName = string.Empty;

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
            // The probe list's button takes the name once, when it is made: the row is put in
            // again so that its buttons are made anew under a new name.
            if (shownName == (shownName = CustomProbeName))
                return;
            var rows = Owner.ProbeGroupRowViewModels;
            rows[0] = rows[0];
        }
    }
}
