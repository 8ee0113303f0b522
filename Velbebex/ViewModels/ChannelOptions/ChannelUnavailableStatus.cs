namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Why a channel cannot be used; the stand-in device's channels are always available.
    /// </summary>
    public enum ChannelUnavailableStatus
    {
        Available,
    }
}
