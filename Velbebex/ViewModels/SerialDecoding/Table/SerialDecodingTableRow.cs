using Velbebex.Interfaces.Table;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// A decoded packet as a row of the table, one cell a field.
    /// </summary>
    public class SerialDecodingTableRow : ITableRow
    {
        public SerialDecodingTableRow(string[] cells, bool isValid)
        {
            Cells = cells;
            IsValid = isValid;
        }

        public string[] Cells { get; }

        public bool IsValid { get; }
    }
}
