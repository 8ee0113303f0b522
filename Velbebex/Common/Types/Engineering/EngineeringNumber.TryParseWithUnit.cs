using Velbebex.Services.Engineering;

namespace Velbebex.Common.Types.Engineering
{
    public partial class EngineeringNumber
    {
        /// <summary>
        /// Reads a number written with an engineering prefix, in the given unit.
        /// </summary>
        public static bool TryParse(string text, out EngineeringNumber result, EngineeringUnit unit)
        {
            return EngineeringParser.TryParseString(text, unit, out result);
        }
    }
}
