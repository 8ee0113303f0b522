namespace Velbebex.Common.Types.ConnectDetect
{
    /// <summary>
    /// What connect detect found on a channel; until it has tested one, the channel is unknown.
    /// </summary>
    public enum ChannelConnectDetectStatus
    {
        Unknown,
        Passed,
        Failed
    }
}
