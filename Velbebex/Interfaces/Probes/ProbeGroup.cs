namespace Velbebex.Interfaces.Probes
{
    /// <summary>
    /// The sections of a channel's probe list.
    /// </summary>
    public enum ProbeGroup
    {
        Inputs,
    }
}
