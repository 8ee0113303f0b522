namespace Velbebex.MVVM
{
    /// <summary>
    /// The order of localised items in a list.
    /// </summary>
    public enum SortMode
    {
        None,
        Alphabetical,
        InverseAlphabetical
    }
}
