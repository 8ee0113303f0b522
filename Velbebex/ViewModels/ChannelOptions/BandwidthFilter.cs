namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A channel's bandwidth limit: the full bandwidth, or the device's limiting filter.
    /// </summary>
    public enum BandwidthFilter
    {
        Full,
        Limited,
    }
}
