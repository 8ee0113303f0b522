namespace Velbebex.Interfaces.Viewports.Enums
{
    /// <summary>
    /// The kinds of member a viewport holds; the code names none of them yet.
    /// </summary>
    public enum ViewportMemberType
    {
    }
}
