/*
 * Describes a table column by how its cells' text is aligned.
 */
using Velbebex.Common.Types.DataPresentation;

namespace Velbebex.Interfaces.Table
{
    public interface ITableColumn
    {
        TextAlignment Alignment { get; }
    }
}
