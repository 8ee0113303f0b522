namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// How a filter compares a cell with its value.
    /// </summary>
    public enum SerialDecodingTableFilterOperator
    {
        Equal,
        NotEqual,
        Contains,
        Greater,
        Less,
    }
}
