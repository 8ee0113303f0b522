using Velbebex.GarraRio;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// Makes a reference waveform from a saved file chosen in the open dialog.
    /// </summary>
    public class ReferenceWaveformAddFileButtonViewModel : AddButtonViewModelBase
    {
        public ReferenceWaveformAddFileButtonViewModel(ReferenceWaveformListViewModel references)
            : base(references)
        {
            IsDataAvailable = true;
        }

        /// <summary>
        /// The button's caption: no string table came with the code, so the key is shown.
        /// </summary>
        public override string Name => "CommonTerms.File";

        protected override void Create()
        {
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new OpenDialogViewModel(AddFromFile));
        }

        /// <summary>
        /// Adds the waveform held in the file; false when there is none.
        /// </summary>
        public bool AddFromFile(string path)
        {
            var waveform = StoredWaveform.FromFile(path);
            if (waveform == null)
                return false;
            References.Add(waveform);
            return true;
        }
    }
}
