namespace Velbebex.Interfaces.Triggers
{
    /// <summary>
    /// How a pulse's width is compared with the trigger's pulse times.
    /// </summary>
    public enum PulseWidthType
    {
        GreaterThan,
        LessThan,
        InRange,
        OutOfRange,
    }
}
