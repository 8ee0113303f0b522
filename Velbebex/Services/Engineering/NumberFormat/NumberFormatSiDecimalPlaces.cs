/*
 * Writes a number as its mantissa, rounded to the decimal places the function gives on each call,
 * followed by its SI prefix. NaN and infinities give the invalid text instead.
 */
using System;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    public class NumberFormatSiDecimalPlaces : INumberFormatSiDecimalPlaces
    {
        private readonly string _invalidText;

        private NumberFormatSiDecimalPlaces(Func<int> decimalPlaces, string invalidText)
        {
            PrecisionDefinitionFunc = decimalPlaces;
            _invalidText = invalidText;
        }

        /// <summary>
        /// A format with the decimal places the function gives; a value that is not a number is
        /// written as the invalid text.
        /// </summary>
        public static INumberFormatSiDecimalPlaces CreateSiDecimalPlaces(Func<int> decimalPlaces, string invalidText)
        {
            return new NumberFormatSiDecimalPlaces(decimalPlaces, invalidText);
        }

        public Func<int> PrecisionDefinitionFunc { get; }

        public string GetFormattedValue(EngineeringNumber number)
        {
            var value = number.Value;
            if (double.IsNaN(value) || double.IsInfinity(value))
                return _invalidText;
            var exponent = EngineeringNumber.PrefixExponent(value);
            var decimals = Math.Max(0, Math.Min(15, PrecisionDefinitionFunc()));
            // Math.Round takes at most 15 decimals, hence the clamp. If PrefixExponent gives 1 for
            // 1500, then 1500 / 1000 is 1.5, written "1.500 k" with three places.
            var text = Math.Round(value / Math.Pow(1000, exponent), decimals)
                .ToString("F" + decimals, CultureInfo.CurrentCulture);
            var prefix = EngineeringNumber.Prefixes[EngineeringNumber.UnitPrefixIndex + exponent];
            // With no prefix there is no trailing space.
            return prefix.Length == 0 ? text : text + " " + prefix;
        }
    }
}
