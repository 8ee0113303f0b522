/*
 * Writes a range of engineering numbers as its minimum and maximum, each formatted as a single
 * number with its unit, joined by a dash.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;

namespace Velbebex.Helpers.Extensions.Engineering
{
    public static class RangeEngineeringNumberExtensions
    {
        /// <summary>
        /// The same significant digits and zero trimming apply to both bounds.
        /// </summary>
        public static string ToResourceString(this Range<EngineeringNumber> range, int significantDigits, bool trimZeros)
        {
            return range.Min.ToResourceString(significantDigits, trimZeros) + " - " + range.Max.ToResourceString(significantDigits, trimZeros);
        }
    }
}
