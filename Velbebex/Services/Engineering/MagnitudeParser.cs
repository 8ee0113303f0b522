using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Counts written with an SI prefix and a unit: 20000 samples are "20 kS".
    /// </summary>
    public static class MagnitudeParser
    {
        public static string ParseValue(int value, string unit)
        {
            var number = new EngineeringNumber(value, EngineeringUnit.Empty);
            return number.GetValueString(3) + " " + number.JustUnitsToResourceString() + unit;
        }
    }
}
