namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// What a channel's label says of the signal found on it.
    /// </summary>
    public enum ChannelLabelStatus
    {
        Unknown,
        Good,
        Bad,
    }
}
