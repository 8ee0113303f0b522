namespace Velbebex.Common.Types.Engineering
{
    /// <summary>
    /// A value with its unit that writes itself with an SI prefix.
    /// </summary>
    public interface IEngineeringNumber
    {
        double Value { get; }

        string ToString(int significantDigits, bool includeUnit, bool trimTrailingZeros);
    }
}
