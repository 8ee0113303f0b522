/*
 * Edits whichever reference waveform the shared list has selected. Each property is read straight
 * from that reference and written through Set, which does nothing while none is selected. The
 * typed name is kept separately in channelName: it is copied from the selection whenever Selected
 * changes, and it is passed on to the reference only while it is non-blank and not used by another
 * reference. Scale, offset and delay go through their ranges' Clamp whether typed or stepped, and
 * the six step commands are enabled only while a reference is selected.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The properties of the chosen reference waveform: its name, which must be given and not
    /// taken by another, its colour, and its vertical scale, vertical offset and delay, each
    /// typed or stepped within its range. Nothing shows while none is chosen.
    /// </summary>
    public class ReferenceWaveformPropertiesViewModel : ViewModelBase
    {
        private const double ScaleStep = 0.1;
        private const double OffsetStep = 0.1;
        /// <summary>
        /// Step sizes in each property's own units: 0.1 for scale and offset, 0.001 for delay.
        /// </summary>
        private const double DelayStep = 0.001;

        private readonly ReferenceWaveformListViewModel references;
        private readonly IDisposable selectionChanges;
        private string channelName;

        public ReferenceWaveformPropertiesViewModel(ReferenceWaveformListViewModel references)
        {
            this.references = references;
            // Each step command passes the current value and its step to the range's Step and
            // assigns the result through the property setter, so it is clamped again and its
            // change is raised.
            ScalePrevious = new ActionCommand(() => Scale = ScaleRange.Step(Scale, -ScaleStep), () => CanEditScaleOffset);
            ScaleNext = new ActionCommand(() => Scale = ScaleRange.Step(Scale, ScaleStep), () => CanEditScaleOffset);
            OffsetPrevious = new ActionCommand(() => Offset = OffsetRange.Step(Offset, -OffsetStep), () => CanEditScaleOffset);
            OffsetNext = new ActionCommand(() => Offset = OffsetRange.Step(Offset, OffsetStep), () => CanEditScaleOffset);
            DelayPrevious = new ActionCommand(() => Delay = DelayRange.Step(Delay, -DelayStep), () => CanEditScaleOffset);
            DelayNext = new ActionCommand(() => Delay = DelayRange.Step(Delay, DelayStep), () => CanEditScaleOffset);
            selectionChanges = references.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(ReferenceWaveformListViewModel.Selected))
                    return;
                // Copied into the field directly, bypassing the ChannelName setter, so the
                // selection's name is not written back to it; Invalidate is then called once for
                // the whole view model.
                channelName = references.Selected?.Name;
                Invalidate();
            });
        }

        private ReferenceWaveformOptionsViewModel Reference => references.Selected;

        public bool IsVisible => Reference != null;

        /// <summary>
        /// Same test as IsVisible; this is the CanExecute of all six step commands.
        /// </summary>
        public bool CanEditScaleOffset => Reference != null;

        /// <summary>
        /// The name as typed; the waveform takes it only when it is valid.
        /// </summary>
        public string ChannelName
        {
            get => channelName;
            set
            {
                // SetProperty returns false when the value is unchanged, and then nothing else
                // runs.
                if (!SetProperty(ref channelName, value))
                    return;
                // An invalid name stays only in channelName. For example, with references "Ch A"
                // and "Ch A 2", typing "Ch A 2" into the first leaves it named "Ch A" and makes
                // IsChannelNameValid false.
                if (IsChannelNameValid)
                    Reference.Name = value;
                RaisePropertyChanged(nameof(IsChannelNameValid));
            }
        }

        /// <summary>
        /// Always valid while nothing is selected; the selected reference itself is excluded from
        /// the name clash check.
        /// </summary>
        public bool IsChannelNameValid => Reference == null || (!string.IsNullOrWhiteSpace(channelName) && references.IsNameFree(channelName, Reference));

        public Color Colour
        {
            // default(Color) while none is selected.
            get => Reference?.Colour ?? default(Color);
            set => Set(() => Reference.Colour = value);
        }

        public Range<EngineeringNumber> ScaleRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(0.1, EngineeringUnit.Empty), new EngineeringNumber(10, EngineeringUnit.Empty));

        public EngineeringNumber Scale
        {
            // Null while none is selected.
            get => Reference?.Scale;
            // The typed number goes through ScaleRange.Clamp before it reaches the reference, so a
            // value such as 25 is held within 0.1 to 10.
            set => Set(() => Reference.Scale = ScaleRange.Clamp(value.Value));
        }

        public Range<EngineeringNumber> OffsetRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-10, EngineeringUnit.Empty), new EngineeringNumber(10, EngineeringUnit.Empty));

        public EngineeringNumber Offset
        {
            get => Reference?.Offset;
            set => Set(() => Reference.Offset = OffsetRange.Clamp(value.Value));
        }

        public Range<EngineeringNumber> DelayRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-1, EngineeringUnit.Empty), new EngineeringNumber(1, EngineeringUnit.Empty));

        public EngineeringNumber Delay
        {
            get => Reference?.Delay;
            set => Set(() => Reference.Delay = DelayRange.Clamp(value.Value));
        }

        public ICommand ScalePrevious { get; }

        public ICommand ScaleNext { get; }

        public ICommand OffsetPrevious { get; }

        public ICommand OffsetNext { get; }

        public ICommand DelayPrevious { get; }

        public ICommand DelayNext { get; }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter raises a change
        /// for itself; for example, Scale's setter raises Scale.
        /// </summary>
        private void Set(Action set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // This guard covers every setter lambda, each of which dereferences Reference.
            if (Reference == null)
                return;
            set();
            RaisePropertyChanged(propertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                selectionChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
