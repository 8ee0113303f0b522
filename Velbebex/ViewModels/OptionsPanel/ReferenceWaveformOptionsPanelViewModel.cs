using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The reference waveforms options panel: adding reference waveforms from the input channels
    /// or a file, and managing those made.
    /// </summary>
    public class ReferenceWaveformOptionsPanelViewModel : ViewModelBase
    {
        public ReferenceWaveformOptionsPanelViewModel(ObservableCollection<ChannelOptionsViewModel> channels, ReferenceWaveformListViewModel references)
        {
            ReferenceWaveformViewModel = new ReferenceWaveformViewModel(
                new ReferenceWaveformAddSectionViewModel(channels, references),
                new ReferenceWaveformManageSectionViewModel(references));
        }

        public ReferenceWaveformViewModel ReferenceWaveformViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ReferenceWaveformViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
