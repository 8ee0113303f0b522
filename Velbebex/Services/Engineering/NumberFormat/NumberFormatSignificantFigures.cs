using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    public class NumberFormatSignificantFigures : INumberFormatSignificantFigures
    {
        private readonly string _invalidText;

        private NumberFormatSignificantFigures(Func<int> significantFigures, string invalidText)
        {
            PrecisionDefinitionFunc = significantFigures;
            _invalidText = invalidText;
        }

        /// <summary>
        /// A format with the significant figures the function gives; a value that is not a number
        /// is written as the invalid text.
        /// </summary>
        public static INumberFormatSignificantFigures CreateSignificantFigures(Func<int> significantFigures, string invalidText)
        {
            return new NumberFormatSignificantFigures(significantFigures, invalidText);
        }

        public Func<int> PrecisionDefinitionFunc { get; }

        public string GetFormattedResourceString(EngineeringNumber number)
        {
            if (!number.IsValid)
                return _invalidText;
            return number.ToResourceString(Math.Max(1, PrecisionDefinitionFunc()));
        }
    }
}
