/*
 * Holds frequency counting's own on/off flag, input range index and upper and lower thresholds,
 * apart from the channel's selected range, which only seeds the index. Thresholds are unitless
 * numbers kept so that the input range's minimum ≤ lower ≤ upper ≤ maximum; each setter clamps
 * against the other threshold, and changing the input range pushes both back through their
 * setters. Steps are a tenth of the current input range's full scale, so they grow and shrink with
 * the range.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The input range of frequency counting and its upper and lower thresholds. Each threshold
    /// stays within the input range and on its own side of the other; the step buttons move a
    /// threshold a tenth of the range's full scale.
    /// </summary>
    public class ChannelFrequencyCountingRangesViewModel : ChannelOptionViewModelBase
    {
        private const int StepsPerFullScale = 10;
        /// <summary>
        /// Counting on or off; this class only stores it, and the owning frequency counting view
        /// model's commands set it.
        /// </summary>
        private bool isEnabled;
        private int inputRangeIndex;
        private EngineeringNumber upperThresholdValue;
        private EngineeringNumber lowerThresholdValue;

        public ChannelFrequencyCountingRangesViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            // The index must be set before the thresholds, since Step reads the input range at
            // that index; with a full scale of 5 the thresholds start at 0.5 and -0.5.
            inputRangeIndex = channel.RangeIndex;
            upperThresholdValue = Number(Step);
            lowerThresholdValue = Number(-Step);
            // The input range steps through the engine channel's range list without changing the
            // channel's own selected range.
            IncreaseInputRange = new ActionCommand(() => SetInputRange(inputRangeIndex + 1), () => inputRangeIndex < Channel.Channel.Ranges.Count - 1);
            DecreaseInputRange = new ActionCommand(() => SetInputRange(inputRangeIndex - 1), () => inputRangeIndex > 0);
            IncreaseUpperThresholdValue = new ActionCommand(() => UpperThresholdValue = Number(upperThresholdValue.Value + Step));
            DecreaseUpperThresholdValue = new ActionCommand(() => UpperThresholdValue = Number(upperThresholdValue.Value - Step));
            IncreaseLowerThresholdValue = new ActionCommand(() => LowerThresholdValue = Number(lowerThresholdValue.Value + Step));
            DecreaseLowerThresholdValue = new ActionCommand(() => LowerThresholdValue = Number(lowerThresholdValue.Value - Step));
            // The input range goes back to the channel's, as reset, and the thresholds a step either side of 0.
            OnReset(() =>
            {
                SetInputRange(Channel.RangeIndex);
                // Lower is set before and after upper because each is clamped by the other: with
                // upper at -5 and a step of 1, the first -1 for lower is held at -5, upper then
                // becomes 1, and only the second -1 lands.
                LowerThresholdValue = Number(-Step);
                UpperThresholdValue = Number(Step);
                LowerThresholdValue = Number(-Step);
            });
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public Range<EngineeringNumber> InputRange => Channel.RangeAt(inputRangeIndex);

        public ICommand IncreaseInputRange { get; }

        public ICommand DecreaseInputRange { get; }

        public EngineeringNumber UpperThresholdValue
        {
            get => upperThresholdValue;
            set
            {
                if (value != null)
                    SetProperty(ref upperThresholdValue, Number(Clamp(value.Value, lowerThresholdValue.Value, InputRange.Max.Value)));
            }
        }

        public Range<EngineeringNumber> UpperThresholdRange => new Range<EngineeringNumber>(lowerThresholdValue, InputRange.Max);

        public EngineeringNumber LowerThresholdValue
        {
            get => lowerThresholdValue;
            set
            {
                if (value != null)
                    SetProperty(ref lowerThresholdValue, Number(Clamp(value.Value, InputRange.Min.Value, upperThresholdValue.Value)));
            }
        }

        public Range<EngineeringNumber> LowerThresholdRange => new Range<EngineeringNumber>(InputRange.Min, upperThresholdValue);

        public ICommand IncreaseUpperThresholdValue { get; }

        public ICommand DecreaseUpperThresholdValue { get; }

        public ICommand IncreaseLowerThresholdValue { get; }

        public ICommand DecreaseLowerThresholdValue { get; }

        private double Step => InputRange.Max.Value / StepsPerFullScale;

        /// <summary>
        /// Changes the input range, drawing both thresholds into the new range.
        /// </summary>
        private void SetInputRange(int index)
        {
            // Upper is clamped first against the old lower, then lower against the new upper:
            // going from full scale 10 to 1 with thresholds 4 and -4 gives upper 1, then lower -1.
            inputRangeIndex = index;
            RaisePropertyChanged(nameof(InputRange));
            UpperThresholdValue = upperThresholdValue;
            LowerThresholdValue = lowerThresholdValue;
        }

        private static double Clamp(double value, double min, double max) => Math.Max(min, Math.Min(max, value));

        private static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
