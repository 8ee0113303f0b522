using Velbebex.Services.Engineering;

namespace Velbebex.Common.Types.Engineering
{
    public partial class EngineeringNumber
    {
        /// <summary>
        /// Reads the text as a number written with an SI prefix ("1.5 k"); text that is no such
        /// number gives NaN.
        /// </summary>
        public EngineeringNumber(string text, EngineeringUnit unit)
            : this(EngineeringParser.TryParseString(text, unit, out var number) ? number.Value : double.NaN, unit)
        {
        }
    }
}
