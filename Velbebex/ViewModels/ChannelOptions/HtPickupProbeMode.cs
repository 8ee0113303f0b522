namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The modes of a high-tension pickup probe.
    /// </summary>
    public enum HtPickupProbeMode
    {
        Normal,
        Inverted,
    }
}
