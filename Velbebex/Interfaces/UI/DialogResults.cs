namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// How a file or folder dialog was closed.
    /// </summary>
    public enum DialogResults
    {
        None,
        OK,
        Cancel,
        Other
    }
}
