/*
 * Holds the editable settings of one maths channel and raises a change notification through its
 * setters. The details and range tabs read and write these properties directly, and the library
 * row listens for Name, so all of them stay current. It creates and owns its properties-sheet row,
 * which reads Name and Colour from it on each access, and disposes that row with itself. CopyFrom
 * moves settings between channels without touching the row.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// One maths channel: its name, formula, colour, units, range, vertical scale and offset, and
    /// its row in the properties sheet.
    /// </summary>
    public class MathsChannelOptionsViewModel : ViewModelBase
    {
        private string name = string.Empty;
        private string formula = string.Empty;
        /// <summary>
        /// Opaque white: alpha and all three components at 255.
        /// </summary>
        private Color colour = Color.FromArgb(255, 255, 255, 255);
        private string units = string.Empty;
        private bool isSIUnit = true;
        /// <summary>
        /// Both ends start at zero, so the range tab's test RangeMin.Value &lt; RangeMax.Value (0
        /// &lt; 0) fails and a new channel's details tab is invalid until a range is set.
        /// </summary>
        private EngineeringNumber rangeMin = new EngineeringNumber(0, EngineeringUnit.Empty);
        private EngineeringNumber rangeMax = new EngineeringNumber(0, EngineeringUnit.Empty);
        private EngineeringNumber scale = new EngineeringNumber(1, EngineeringUnit.Empty);
        private EngineeringNumber offset = new EngineeringNumber(0, EngineeringUnit.Empty);

        public MathsChannelOptionsViewModel(int channelIndex, Action showPanel)
        {
            // Fields are initialised before this body runs, so the row is built around a channel
            // whose name is still empty; the row's overrides read Name and Colour on each access
            // rather than keeping them.
            VirtualChannelGroupViewModel = new MathsChannelGroupViewModel(this, channelIndex, showPanel);
        }

        public MathsChannelGroupViewModel VirtualChannelGroupViewModel { get; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Formula
        {
            get => formula;
            set => SetProperty(ref formula, value);
        }

        public Color Colour
        {
            get => colour;
            set => SetProperty(ref colour, value);
        }

        public string Units
        {
            get => units;
            set => SetProperty(ref units, value);
        }

        public bool IsSIUnit
        {
            get => isSIUnit;
            set => SetProperty(ref isSIUnit, value);
        }

        public EngineeringNumber RangeMin
        {
            get => rangeMin;
            set => SetProperty(ref rangeMin, value);
        }

        public EngineeringNumber RangeMax
        {
            get => rangeMax;
            set => SetProperty(ref rangeMax, value);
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

        /// <summary>
        /// Takes every setting of the other channel but its row.
        /// </summary>
        public void CopyFrom(MathsChannelOptionsViewModel other)
        {
            // Each value goes through its setter rather than the field, so listeners see the
            // changes; the row and its channel index stay with this channel.
            Name = other.Name;
            Formula = other.Formula;
            Colour = other.Colour;
            Units = other.Units;
            IsSIUnit = other.IsSIUnit;
            RangeMin = other.RangeMin;
            RangeMax = other.RangeMax;
            Scale = other.Scale;
            Offset = other.Offset;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                VirtualChannelGroupViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
