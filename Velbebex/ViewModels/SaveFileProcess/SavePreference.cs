namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// Which waveforms of the buffer are saved: the current one, all of them, or a range typed in.
    /// </summary>
    public enum SavePreference
    {
        Current,
        All,
        Range
    }
}
