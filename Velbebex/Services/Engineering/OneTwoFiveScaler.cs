using System;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Maps values in 1, 2, 5 steps (1, 2, 5, 10, 20, ...) to consecutive indexes and back.
    /// </summary>
    public static class OneTwoFiveScaler
    {
        private static readonly int[] Steps = { 1, 2, 5 };

        /// <summary>
        /// The value at the index, rounded to the nearest whole index.
        /// </summary>
        public static double ScaleIndexToValue(double index)
        {
            var i = (int)Math.Round(index);
            var decade = (int)Math.Floor(i / 3.0);
            return Steps[i - decade * 3] * Math.Pow(10, decade);
        }

        /// <summary>
        /// The index of the greatest step not above the value.
        /// </summary>
        public static double ScaleValueToIndex(double value)
        {
            var decade = (int)Math.Floor(Math.Log10(value) + 1e-9);
            var mantissa = value / Math.Pow(10, decade);
            var step = mantissa >= 5 - 1e-9 ? 2 : mantissa >= 2 - 1e-9 ? 1 : 0;
            return decade * 3 + step;
        }
    }
}
