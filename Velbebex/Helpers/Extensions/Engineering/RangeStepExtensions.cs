using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace Velbebex.Helpers.Extensions.Engineering
{
    /// <summary>
    /// Keeps a stepped or typed value inside its range.
    /// </summary>
    public static class RangeStepExtensions
    {
        /// <summary>
        /// The value limited to the range, in the unit of the range's minimum.
        /// </summary>
        public static EngineeringNumber Clamp(this Range<EngineeringNumber> range, double value)
        {
            return new EngineeringNumber(Math.Max(range.Min.Value, Math.Min(range.Max.Value, value)), range.Min.Unit);
        }

        /// <summary>
        /// The value moved by the step and limited to the range.
        /// </summary>
        public static EngineeringNumber Step(this Range<EngineeringNumber> range, EngineeringNumber value, double step)
        {
            return range.Clamp(value.Value + step);
        }
    }
}
