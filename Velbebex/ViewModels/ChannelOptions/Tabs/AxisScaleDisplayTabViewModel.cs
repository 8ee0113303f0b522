/*
 * Keeps a channel's axis scale between 0.1 and 100 and its offset within the channel's current
 * range, clamping every write, including those from the step commands and from the reset. The
 * Forward calls tie the channel's CurrentRange and IsEnabled to OffsetRange and IsAvailable, which
 * read straight from the channel. The action passed to OnReset sets the scale back to 1 and the
 * offset back to 0.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// How a channel's axis is drawn: its scale, a factor the step buttons double or halve, and
    /// its offset, which they move a tenth of the channel's full scale. Each stays in its range.
    /// </summary>
    public class AxisScaleDisplayTabViewModel : ChannelOptionViewModelBase
    {
        private const int StepsPerFullScale = 10;
        private EngineeringNumber scale = new EngineeringNumber(1, EngineeringUnit.Empty);
        private EngineeringNumber offset = new EngineeringNumber(0, EngineeringUnit.Empty);

        public AxisScaleDisplayTabViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            ScaleRange = new Range<EngineeringNumber>(new EngineeringNumber(0.1, EngineeringUnit.Empty), new EngineeringNumber(100, EngineeringUnit.Empty));
            // The step commands never disable: at an end the clamp simply holds the value, so
            // doubling 80 gives 100, and doubling again stays at 100.
            ScaleNext = new ActionCommand(() => Scale = new EngineeringNumber(scale.Value * 2, scale.Unit));
            ScalePrevious = new ActionCommand(() => Scale = new EngineeringNumber(scale.Value / 2, scale.Unit));
            // Each press moves the offset by a tenth of the range's maximum; with a range top of
            // 5, the step is 0.5.
            OffsetNext = new ActionCommand(() => Offset = new EngineeringNumber(offset.Value + OffsetStep, offset.Unit));
            OffsetPrevious = new ActionCommand(() => Offset = new EngineeringNumber(offset.Value - OffsetStep, offset.Unit));
            Forward(nameof(ChannelGroupViewModel.CurrentRange), nameof(OffsetRange));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
            OnReset(() =>
            {
                Scale = new EngineeringNumber(1, EngineeringUnit.Empty);
                Offset = new EngineeringNumber(0, EngineeringUnit.Empty);
            });
        }

        public EngineeringNumber Scale
        {
            get => scale;
            set
            {
                if (value != null)
                    SetProperty(ref scale, Clamp(value, ScaleRange));
            }
        }

        public Range<EngineeringNumber> ScaleRange { get; }

        public EngineeringNumber Offset
        {
            get => offset;
            set
            {
                // The clamp uses the channel's range as it stands at the moment of the write.
                if (value != null)
                    SetProperty(ref offset, Clamp(value, OffsetRange));
            }
        }

        public Range<EngineeringNumber> OffsetRange => Channel.CurrentRange;

        public ICommand ScaleNext { get; }

        public ICommand ScalePrevious { get; }

        public ICommand OffsetNext { get; }

        public ICommand OffsetPrevious { get; }

        public bool IsAvailable => Channel.IsEnabled;

        private double OffsetStep => OffsetRange.Max.Value / StepsPerFullScale;

        private static EngineeringNumber Clamp(EngineeringNumber value, Range<EngineeringNumber> range)
        {
            // The written value's unit is kept; only its number is limited.
            return new EngineeringNumber(Math.Max(range.Min.Value, Math.Min(range.Max.Value, value.Value)), value.Unit);
        }
    }
}
