namespace Velbebex.Measurements.Helpers
{
    /// <summary>
    /// How a measurement's lozenge is drawn: small, with its statistics, or large.
    /// </summary>
    public enum ValueLozengeStyle
    {
        Minimum,
        Summary,
        Basic,
    }
}
