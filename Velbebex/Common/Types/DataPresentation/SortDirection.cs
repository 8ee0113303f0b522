/*
 * The order of a sort: ascending or descending.
 */
namespace Velbebex.Common.Types.DataPresentation
{
    public enum SortDirection
    {
        Ascending,
        Descending,
    }
}
