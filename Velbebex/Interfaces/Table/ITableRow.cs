namespace Velbebex.Interfaces.Table
{
    public interface ITableRow
    {
        /// <summary>
        /// The row's text, one cell a column.
        /// </summary>
        string[] Cells { get; }

        bool IsValid { get; }
    }
}
