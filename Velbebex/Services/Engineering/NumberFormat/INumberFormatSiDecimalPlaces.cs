using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// Writes engineering numbers with an SI prefix and a set number of decimal places.
    /// </summary>
    public interface INumberFormatSiDecimalPlaces
    {
        /// <summary>
        /// Gives the number of decimal places, read each time a value is written.
        /// </summary>
        Func<int> PrecisionDefinitionFunc { get; }

        /// <summary>
        /// The value as shown: its mantissa to the decimal places, then its SI prefix ("1.500 k").
        /// </summary>
        string GetFormattedValue(EngineeringNumber number);
    }
}
