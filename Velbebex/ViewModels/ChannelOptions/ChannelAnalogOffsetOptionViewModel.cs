using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The analog offset added to a channel, within the channel's current range. The step
    /// buttons move it a tenth of the range's full scale.
    /// </summary>
    public class ChannelAnalogOffsetOptionViewModel : ChannelOptionViewModelBase
    {
        private const int StepsPerFullScale = 10;

        public ChannelAnalogOffsetOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Increase = new ActionCommand(() => Step(1), () => IsEnabled);
            Decrease = new ActionCommand(() => Step(-1), () => IsEnabled);
            Forward(nameof(ChannelGroupViewModel.AnalogOffset), nameof(Offset));
            Forward(nameof(ChannelGroupViewModel.CurrentRange), nameof(Range));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable), nameof(IsEnabled));
        }

        /// <summary>
        /// The offset; a value outside <see cref="Range"/> is held at its nearer end.
        /// </summary>
        public EngineeringNumber Offset
        {
            get => Channel.AnalogOffset;
            set
            {
                if (value == null)
                    return;
                var range = Range;
                var clamped = Math.Max(range.Min.Value, Math.Min(range.Max.Value, value.Value));
                Channel.AnalogOffset = new EngineeringNumber(clamped, Channel.AnalogOffset.Unit);
            }
        }

        public Range<EngineeringNumber> Range => Channel.CurrentRange;

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public bool IsAvailable => Channel.IsEnabled;

        public bool IsEnabled => Channel.IsEnabled;

        private void Step(int direction)
        {
            var step = Range.Max.Value / StepsPerFullScale;
            Offset = new EngineeringNumber(Offset.Value + direction * step, Offset.Unit);
        }
    }
}
