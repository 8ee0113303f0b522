using System;
using System.Collections.Generic;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Helpers.Extensions.Engineering
{
    /// <summary>
    /// A number's SI prefix and the value written under it: 0.02 s is 20 under "m", magnitude -1.
    /// </summary>
    public static class EngineeringMagnitudeExtensions
    {
        private static readonly string[] Prefixes = { "f", "p", "n", "µ", "m", "", "k", "M", "G", "T" };
        private const int UnitPrefixIndex = 5;

        extension(EngineeringNumber number)
        {
            /// <summary>
            /// The power of a thousand of the number's prefix; 0 for none.
            /// </summary>
            public int EngineeringMagnitude
            {
                get
                {
                    var value = Math.Abs(number.Value);
                    if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                        return 0;
                    var magnitude = (int)Math.Floor(Math.Log10(value * (1 + 1e-12)) / 3);
                    return Math.Max(-UnitPrefixIndex, Math.Min(Prefixes.Length - 1 - UnitPrefixIndex, magnitude));
                }
            }
        }

        /// <summary>
        /// The value under its prefix, with the given significant digits (0 or less keeps every
        /// digit), and neither prefix nor unit.
        /// </summary>
        public static string GetValueString(this EngineeringNumber number, int significantDigits)
        {
            var mantissa = number.Value / Math.Pow(1000, number.EngineeringMagnitude);
            if (significantDigits > 0)
                mantissa = double.Parse(mantissa.ToString("G" + significantDigits, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return Math.Round(mantissa, 9).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The prefix and unit alone, as a heading over values of one magnitude shows them ("ms").
        /// </summary>
        public static string JustUnitsToResourceString(this EngineeringNumber number)
        {
            return Prefixes[UnitPrefixIndex + number.EngineeringMagnitude] + number.Symbol;
        }

        /// <summary>
        /// How many of the values, from the first, fall within its 1, 2, 5 decade (1, 2 and 5 ms
        /// are three); the whole list when it spans less.
        /// </summary>
        public static int Return125Index(this IList<EngineeringNumber> values)
        {
            if (values.Count == 0)
                return 0;
            var decadeEnd = values[0].Value * 10 * (1 - 1e-9);
            for (var i = 1; i < values.Count; i++)
            {
                if (values[i].Value >= decadeEnd)
                    return i;
            }
            return values.Count;
        }
    }
}
