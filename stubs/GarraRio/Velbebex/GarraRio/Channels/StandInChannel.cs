// Stand-in for one input channel of the engine and its device: it holds the settings it is given
// and reports them back, telling each change; its ranges and choices are those of the stand-in device.
using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Channels
{
    public class StandInChannel
    {
        private static readonly double[] FullScaleVolts = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20 };
        private static readonly uint[] Colours = { 0xFF0000FF, 0xFFFF0000, 0xFF008000, 0xFFFFD700 };
        // The peak of the sine the stand-in device has on each input, in volts: C and D have nothing connected.
        private static readonly double[] InputPeaks = { 1, 0.5, 0, 0 };
        private bool isEnabled;
        private int rangeIndex;

        public StandInChannel(int index)
        {
            Index = index;
            Name = ((char)('A' + index)).ToString();
            Reset();
        }

        /// <summary>
        /// Raised after the channel is enabled or disabled, or its range changes.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Raised after <see cref="Reset"/> puts the settings back.
        /// </summary>
        public event Action WasReset;

        /// <summary>
        /// Puts the settings back to those the device starts with: enabled, on its largest range.
        /// </summary>
        public void Reset()
        {
            IsEnabled = true;
            RangeIndex = FullScaleVolts.Length - 1;
            WasReset?.Invoke();
        }

        public int Index { get; }

        /// <summary>
        /// The colour the channel is drawn in at first, as ARGB.
        /// </summary>
        public uint Argb => Colours[Index % Colours.Length];

        public string Name { get; set; }

        /// <summary>
        /// Whether the channel is captured.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set => Update(ref isEnabled, value);
        }

        /// <summary>
        /// The peak of the sine wave on the stand-in device's input, in volts; 0 with nothing connected.
        /// </summary>
        public double InputPeak => InputPeaks[Index % InputPeaks.Length];

        /// <summary>
        /// The full-scale voltages the device offers, smallest first.
        /// </summary>
        public IReadOnlyList<double> Ranges => FullScaleVolts;

        public int RangeIndex
        {
            get => rangeIndex;
            set => Update(ref rangeIndex, value);
        }

        public double FullScale => FullScaleVolts[RangeIndex];

        /// <summary>
        /// The resolution enhancements the engine offers, in bits; the first is none.
        /// </summary>
        public IReadOnlyList<double> ResolutionEnhancementBits { get; } = new[] { 0, 0.5, 1, 1.5, 2, 2.5, 3, 3.5, 4 };

        /// <summary>
        /// The highest cut-off of the engine's low-pass filter, in hertz: half the stand-in
        /// device's sample rate.
        /// </summary>
        public double MaxLowPassCutoff => 5e6;

        /// <summary>
        /// Measures the offset with the input shorted: the stand-in device reads only the analog
        /// offset applied to it. A reading at or past the current range's full scale is over range
        /// and measures nothing.
        /// </summary>
        public bool TryMeasureZeroOffset(double appliedOffset, out double offset)
        {
            offset = appliedOffset;
            return Math.Abs(appliedOffset) < FullScale;
        }

        private void Update<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// The stand-in device's input channels.
    /// </summary>
    public static class StandInChannels
    {
        public const int Count = 4;

        public static StandInChannel[] Create()
        {
            var channels = new StandInChannel[Count];
            for (var i = 0; i < Count; i++)
                channels[i] = new StandInChannel(i);
            return channels;
        }
    }
}
