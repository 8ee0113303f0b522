using Velbebex.Common.Types.Engineering;

namespace Velbebex.Helpers.Extensions.Engineering
{
    public static class EngineeringNumberExtension
    {
        /// <summary>
        /// The number as shown in the views, with its unit; a positive value gets a plus sign when
        /// showSign is set.
        /// </summary>
        public static string ToResourceString(this EngineeringNumber number, int significantDigits, bool showSign)
        {
            var text = number.ToString(significantDigits, true, false);
            return showSign && number.Value > 0 ? "+" + text : text;
        }
    }
}
