using System;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// Writes engineering numbers to a set number of significant figures.
    /// </summary>
    public interface INumberFormatSignificantFigures
    {
        /// <summary>
        /// Gives the number of significant figures, read each time a value is written.
        /// </summary>
        Func<int> PrecisionDefinitionFunc { get; }

        /// <summary>
        /// The value as shown, with its SI prefix and unit ("1.50 ms").
        /// </summary>
        string GetFormattedResourceString(EngineeringNumber number);
    }
}
