/*
 * Presents one reference waveform as a selectable choice. Its name starts as the reference's name
 * and follows later Name changes through a subscription. Selecting it sets the shared list's
 * Selected to its reference. The subscription is released on Dispose.
 */
using System;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// A reference waveform among the choices of the manage section, named as it is.
    /// </summary>
    public class ReferenceWaveformChoiceViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly ReferenceWaveformListViewModel references;
        private readonly IDisposable changes;

        public ReferenceWaveformChoiceViewModel(ReferenceWaveformOptionsViewModel reference, ReferenceWaveformListViewModel references)
            : base(reference.Name)
        {
            Reference = reference;
            this.references = references;
            changes = reference.WhenPropertyChanged.Subscribe(name =>
            {
                // Only Name changes are copied; other property changes of the reference are
                // ignored.
                if (name == nameof(ReferenceWaveformOptionsViewModel.Name))
                    Name = reference.Name;
            });
        }

        public ReferenceWaveformOptionsViewModel Reference { get; }

        /// <summary>
        /// The manage section listens for Selected on the list and sets IsSelected on every choice
        /// from it.
        /// </summary>
        protected override void OnSelect()
        {
            references.Selected = Reference;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
