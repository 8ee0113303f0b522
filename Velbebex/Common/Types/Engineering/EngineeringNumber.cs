using System;
using System.Globalization;

namespace Velbebex.Common.Types.Engineering
{
    /// <summary>
    /// A value with its unit, written with an SI prefix whose exponent is a multiple of three
    /// (1500 is "1.50 k").
    /// </summary>
    public partial class EngineeringNumber : IEquatable<EngineeringNumber>
    {
        internal static readonly string[] Prefixes = { "f", "p", "n", "µ", "m", "", "k", "M", "G", "T" };
        internal const int UnitPrefixIndex = 5;

        public EngineeringNumber(double value, EngineeringUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }

        public EngineeringUnit Unit { get; }

        public string Symbol => Unit == EngineeringUnit.Bytes ? "B" : Unit == EngineeringUnit.Seconds ? "s" : Unit == EngineeringUnit.Volts ? "V" : "";

        /// <summary>
        /// Writes the value with the given number of significant digits and the SI prefix (0 or
        /// less writes it plain: every digit, no prefix, as a year is), and, if asked, the unit
        /// symbol; trailing zeros of the fraction can be dropped.
        /// </summary>
        public string ToString(int significantDigits, bool includeUnit, bool trimTrailingZeros)
        {
            var prefixIndex = UnitPrefixIndex;
            var mantissa = Value;
            if (significantDigits > 0 && mantissa != 0 && !double.IsNaN(mantissa) && !double.IsInfinity(mantissa))
            {
                var exponent = PrefixExponent(mantissa);
                mantissa /= Math.Pow(1000, exponent);
                prefixIndex += exponent;
                // Rounding may carry into the next prefix: 999.6 at three digits is 1.00 k.
                var rounded = RoundSignificant(mantissa, significantDigits);
                if (Math.Abs(rounded) >= 1000 && prefixIndex < Prefixes.Length - 1)
                {
                    mantissa = rounded / 1000;
                    prefixIndex++;
                }
            }
            string text;
            if (significantDigits > 0)
            {
                var integerDigits = mantissa == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(RoundSignificant(mantissa, significantDigits)))) + 1;
                var decimals = Math.Max(0, significantDigits - integerDigits);
                text = RoundSignificant(mantissa, significantDigits).ToString("F" + decimals, CultureInfo.CurrentCulture);
                if (trimTrailingZeros && decimals > 0)
                {
                    var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    text = text.TrimEnd('0');
                    if (text.EndsWith(separator, StringComparison.Ordinal))
                        text = text.Substring(0, text.Length - separator.Length);
                }
            }
            else
            {
                text = mantissa.ToString(CultureInfo.CurrentCulture);
            }
            var suffix = Prefixes[prefixIndex] + (includeUnit ? Symbol : "");
            return suffix.Length == 0 ? text : text + " " + suffix;
        }

        public override string ToString() => ToString(3, true, false);

        /// <summary>
        /// The power of 1000 of the SI prefix the value is written with (1 for 1500, -1 for 0.02).
        /// </summary>
        internal static int PrefixExponent(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return 0;
            var exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
            return Math.Max(-UnitPrefixIndex, Math.Min(Prefixes.Length - 1 - UnitPrefixIndex, exponent));
        }

        private static double RoundSignificant(double value, int digits)
        {
            if (value == 0)
                return 0;
            var scale = Math.Pow(10, digits - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value))));
            return Math.Round(value * scale) / scale;
        }

        public bool Equals(EngineeringNumber other) => other != null && Value.Equals(other.Value) && Unit == other.Unit;

        public override bool Equals(object obj) => Equals(obj as EngineeringNumber);

        public override int GetHashCode() => HashCode.Combine(Value, Unit);
    }
}
