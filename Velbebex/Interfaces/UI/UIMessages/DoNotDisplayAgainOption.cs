namespace Velbebex.Interfaces.UI.UIMessages
{
    /// <summary>
    /// Whether a message offers the user to stop showing it.
    /// </summary>
    public enum DoNotDisplayAgainOption
    {
        Disabled,
        Enabled
    }
}
