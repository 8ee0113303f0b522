using Velbebex.Common.Types.Engineering;

namespace Velbebex.Helpers.Extensions.Engineering
{
    public static class EngineeringNumberExtension
    {
        /// <summary>
        /// The number as shown in the views, with its unit; trailing zeros of the fraction are
        /// dropped when trimZeros is set.
        /// </summary>
        public static string ToResourceString(this EngineeringNumber number, int significantDigits = 3, bool trimZeros = false)
        {
            return number.ToString(significantDigits, true, trimZeros);
        }
    }
}
