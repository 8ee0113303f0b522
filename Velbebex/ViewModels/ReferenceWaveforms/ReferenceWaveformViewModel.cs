/*
 * Groups the add and manage sections supplied by the caller into the panel's body and disposes
 * both when it is disposed.
 */
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The reference waveforms panel's body: the add section above the manage section.
    /// </summary>
    public class ReferenceWaveformViewModel : ViewModelBase
    {
        public ReferenceWaveformViewModel(ReferenceWaveformAddSectionViewModel addSectionViewModel, ReferenceWaveformManageSectionViewModel manageSectionViewModel)
        {
            AddSectionViewModel = addSectionViewModel;
            ManageSectionViewModel = manageSectionViewModel;
        }

        public ReferenceWaveformAddSectionViewModel AddSectionViewModel { get; }

        public ReferenceWaveformManageSectionViewModel ManageSectionViewModel { get; }

        /// <summary>
        /// Both sections are disposed here even though they were passed in, so once given they
        /// belong to this view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AddSectionViewModel.Dispose();
                ManageSectionViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
