/*
 * Names the units that the program's engineering values are measured in.
 */
namespace Velbebex.Common.Types.Engineering
{
    public enum EngineeringUnit
    {
        Empty,
        Bytes,
        KFactor,
        Seconds,
        Volts,
    }
}
