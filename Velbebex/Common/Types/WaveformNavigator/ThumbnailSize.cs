namespace Velbebex.Common.Types.WaveformNavigator
{
    /// <summary>
    /// The sizes the waveform navigator draws its thumbnails at.
    /// </summary>
    public enum ThumbnailSize
    {
        Small,
        Medium,
        Large,
    }
}
