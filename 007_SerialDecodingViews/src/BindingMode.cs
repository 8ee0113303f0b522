namespace SerialDecodingViews
{
    /// <summary>
    /// How a group of bound buttons is made and laid out.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        Direct,
        Constrained,
        Horizontal,
        Vertical,
        Equal,
        LayoutByRows,
    }
}
