using System;

namespace Velbebex.Helpers.Extensions.Engineering
{
    /// <summary>
    /// Stepping through values in 1, 2, 5 steps (1 ms, 2 ms, 5 ms, 10 ms).
    /// </summary>
    public static class OneTwoFiveSteps
    {
        /// <summary>
        /// The next value up or down from the given one, no smaller than the smallest step; below
        /// the smallest step lies only zero.
        /// </summary>
        public static double Step(double value, double smallest, int direction)
        {
            if (direction > 0)
            {
                var next = smallest;
                while (next <= value * (1 + 1e-9))
                    next = Next(next);
                return next;
            }
            var previous = value <= smallest * (1 + 1e-9) ? 0 : smallest;
            for (var candidate = smallest; candidate < value * (1 - 1e-9); candidate = Next(candidate))
                previous = candidate;
            return previous;
        }

        private static double Next(double value)
        {
            var decade = Math.Pow(10, Math.Floor(Math.Log10(value) + 1e-9));
            var mantissa = Math.Round(value / decade);
            return mantissa < 2 ? 2 * decade : mantissa < 5 ? 5 * decade : 10 * decade;
        }
    }
}
