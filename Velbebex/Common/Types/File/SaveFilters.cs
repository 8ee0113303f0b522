namespace Velbebex.Common.Types.File
{
    /// <summary>
    /// Which file types a save dialog offers: none, or all of them.
    /// </summary>
    public enum SaveFilters
    {
        None,
        All
    }
}
