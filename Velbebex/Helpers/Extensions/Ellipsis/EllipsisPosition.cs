namespace Velbebex.Helpers.Extensions.Ellipsis
{
    /// <summary>
    /// Where text too long for its space is cut.
    /// </summary>
    public enum EllipsisPosition
    {
        START,
        INLINE,
        END,
        Begin = START,
        Middle = INLINE,
        End = END,
    }
}
