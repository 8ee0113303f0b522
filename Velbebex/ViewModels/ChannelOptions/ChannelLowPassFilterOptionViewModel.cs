/*
 * Sets a low-pass filter's on/off flag on the channel group and holds its cut-off here, between 1
 * and the engine channel's maximum. The step commands double or halve the cut-off, work only while
 * the filter is on and short of the range's end, and are checked again each time the cut-off
 * actually changes.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A channel's low-pass filter: on or off, and its cut-off, which the step buttons halve or
    /// double within the range the engine offers.
    /// </summary>
    public class ChannelLowPassFilterOptionViewModel : ChannelOptionViewModelBase
    {
        private EngineeringNumber threshold;

        public ChannelLowPassFilterOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            var max = channel.Channel.MaxLowPassCutoff;
            Range = new Range<EngineeringNumber>(new EngineeringNumber(1, EngineeringUnit.Empty), new EngineeringNumber(max, EngineeringUnit.Empty));
            // The cut-off starts at the maximum, and a reset returns it there.
            threshold = Range.Max;
            On = new ActionCommand(() => Channel.IsFilterEnabled = true);
            Off = new ActionCommand(() => Channel.IsFilterEnabled = false);
            // Doubling past the maximum is clamped by the setter: with a maximum of 1000, 600
            // doubles to 1200 and is held at 1000, after which Increase is disabled.
            Increase = new ActionCommand(() => Threshold = new EngineeringNumber(threshold.Value * 2, threshold.Unit), () => Enabled && threshold.Value < Range.Max.Value);
            Decrease = new ActionCommand(() => Threshold = new EngineeringNumber(threshold.Value / 2, threshold.Unit), () => Enabled && threshold.Value > Range.Min.Value);
            Forward(nameof(ChannelGroupViewModel.IsFilterEnabled), nameof(Enabled), nameof(Disabled));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
            OnReset(() => Threshold = Range.Max);
        }

        public ICommand On { get; }

        public ICommand Off { get; }

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public bool Enabled => Channel.IsFilterEnabled;

        public bool Disabled => !Channel.IsFilterEnabled;

        public bool IsAvailable => Channel.IsEnabled;

        public Range<EngineeringNumber> Range { get; }

        /// <summary>
        /// The cut-off; a value outside <see cref="Range"/> is held at its nearer end.
        /// </summary>
        public EngineeringNumber Threshold
        {
            get => threshold;
            set
            {
                if (value == null)
                    return;
                var clamped = Math.Max(Range.Min.Value, Math.Min(Range.Max.Value, value.Value));
                // Commands are checked again only when the clamped value differs, which is when a
                // step can reach or leave an end.
                if (SetProperty(ref threshold, new EngineeringNumber(clamped, threshold.Unit)))
                    this.RaiseCommandsCanExecuteChanged();
            }
        }
    }
}
