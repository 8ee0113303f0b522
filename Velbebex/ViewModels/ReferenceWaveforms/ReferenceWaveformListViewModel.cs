using System;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The reference waveforms made so far, listed in the properties sheet, and the one chosen to
    /// manage. Each is named after its source, with a number when that name is taken.
    /// </summary>
    public class ReferenceWaveformListViewModel : ViewModelBase
    {
        private readonly Action showPanel;
        private ReferenceWaveformOptionsViewModel selected;
        private int nextChannelIndex;

        public ReferenceWaveformListViewModel(Action showPanel)
        {
            this.showPanel = showPanel;
        }

        public ISynchronizedCollection<ReferenceWaveformOptionsViewModel> Items { get; } = new SynchronizedCollection<ReferenceWaveformOptionsViewModel>();

        public ReferenceWaveformOptionsViewModel Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }

        /// <summary>
        /// Adds a reference waveform of the stored waveform and chooses it.
        /// </summary>
        public void Add(StoredWaveform waveform)
        {
            ReferenceWaveformOptionsViewModel reference = null;
            reference = new ReferenceWaveformOptionsViewModel(waveform, UniqueName(waveform.Source), nextChannelIndex++, () =>
            {
                Selected = reference;
                showPanel();
            });
            Items.Add(reference);
            Selected = reference;
        }

        /// <summary>
        /// Removes the chosen reference waveform; the one after it, or else before it, is chosen.
        /// </summary>
        public void RemoveSelected()
        {
            var index = Items.IndexOf(Selected);
            if (index < 0)
                return;
            var removed = Selected;
            Items.RemoveAt(index);
            Selected = Items.Count == 0 ? null : Items[Math.Min(index, Items.Count - 1)];
            removed.Dispose();
        }

        /// <summary>
        /// Whether no other reference waveform has the name.
        /// </summary>
        public bool IsNameFree(string name, ReferenceWaveformOptionsViewModel except)
        {
            return Items.All(item => item == except || item.Name != name);
        }

        private string UniqueName(string source)
        {
            var name = source;
            for (var number = 2; !IsNameFree(name, null); number++)
                name = source + " " + number;
            return name;
        }
    }
}
