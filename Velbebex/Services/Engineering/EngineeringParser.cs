using System;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering
{
    public static class EngineeringParser
    {
        /// <summary>
        /// Reads a number typed with an optional SI prefix and unit symbol ("1.5 k", "2m", "10 kB")
        /// as a value of the given unit; false when the text is no such number.
        /// </summary>
        public static bool TryParseString(string text, EngineeringUnit unit, out EngineeringNumber result)
        {
            result = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var rest = text.Trim();
            var symbol = new EngineeringNumber(0, unit).Symbol;
            if (symbol.Length > 0 && rest.EndsWith(symbol, StringComparison.Ordinal))
                rest = rest.Substring(0, rest.Length - symbol.Length).TrimEnd();
            var exponent = 0;
            for (var i = 0; i < EngineeringNumber.Prefixes.Length; i++)
            {
                var prefix = EngineeringNumber.Prefixes[i];
                if (prefix.Length > 0 && rest.EndsWith(prefix, StringComparison.Ordinal))
                {
                    exponent = i - EngineeringNumber.UnitPrefixIndex;
                    rest = rest.Substring(0, rest.Length - prefix.Length).TrimEnd();
                    break;
                }
            }
            if (!decimal.TryParse(rest, NumberStyles.Float, CultureInfo.CurrentCulture, out var digits))
                return false;
            // The prefix moves the decimal point of the digits typed, so "2.027 k" is 2027 exactly.
            result = new EngineeringNumber(double.Parse(digits.ToString(CultureInfo.InvariantCulture) + "E" + 3 * exponent, CultureInfo.InvariantCulture), unit);
            return true;
        }
    }
}
