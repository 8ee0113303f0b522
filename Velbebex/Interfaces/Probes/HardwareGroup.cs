namespace Velbebex.Interfaces.Probes
{
    /// <summary>
    /// The kinds of probe a channel's probe list groups its probes by.
    /// </summary>
    public enum HardwareGroup
    {
        X1,
        BuiltIn,
        Custom,
    }
}
