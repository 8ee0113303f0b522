/*
 * Holds one reference waveform's stored data together with its editable display settings, each of
 * which raises a change through SetProperty. It also creates the properties-sheet row, which reads
 * its name and colour. The row is built in the constructor from this instance and is disposed with
 * it.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// One reference waveform: the stored waveform, its name, colour, vertical scale and offset
    /// and its delay, and its row in the properties sheet.
    /// </summary>
    public class ReferenceWaveformOptionsViewModel : ViewModelBase
    {
        private string name;
        /// <summary>
        /// Defaults are opaque white, unitless scale 1, offset 0 and delay 0, so a new reference
        /// starts at unit scale with no offset or delay.
        /// </summary>
        private Color colour = Color.FromArgb(255, 255, 255, 255);
        private EngineeringNumber scale = new EngineeringNumber(1, EngineeringUnit.Empty);
        private EngineeringNumber offset = new EngineeringNumber(0, EngineeringUnit.Empty);
        private EngineeringNumber delay = new EngineeringNumber(0, EngineeringUnit.Empty);

        /// <summary>
        /// channelIndex and showPanel only pass through to the row; the list supplies a new index
        /// for each reference and a callback that selects it and opens the panel.
        /// </summary>
        public ReferenceWaveformOptionsViewModel(StoredWaveform waveform, string name, int channelIndex, Action showPanel)
        {
            Waveform = waveform;
            // Assigned to the field, not through Name, so no change is raised during construction.
            this.name = name;
            VirtualChannelGroupViewModel = new ReferenceWaveformGroupViewModel(this, channelIndex, showPanel);
        }

        public StoredWaveform Waveform { get; }

        public ReferenceWaveformGroupViewModel VirtualChannelGroupViewModel { get; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public Color Colour
        {
            get => colour;
            set => SetProperty(ref colour, value);
        }

        public EngineeringNumber Scale
        {
            get => scale;
            set => SetProperty(ref scale, value);
        }

        public EngineeringNumber Offset
        {
            get => offset;
            set => SetProperty(ref offset, value);
        }

        public EngineeringNumber Delay
        {
            get => delay;
            set => SetProperty(ref delay, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                VirtualChannelGroupViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
