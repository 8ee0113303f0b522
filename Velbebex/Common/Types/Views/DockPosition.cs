namespace Velbebex.Common.Types.Views
{
    /// <summary>
    /// Where a panel dropped on another docks: beside one of its edges or as a tab of it.
    /// </summary>
    public enum DockPosition
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Tabbed,
    }
}
