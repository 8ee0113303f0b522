namespace SerialDecodingViews
{
    /// <summary>
    /// The code's numbers, hidden behind indexes. The table is hidden and was not recovered: every
    /// index gives the type's default.
    /// </summary>
    internal static class ValueSource
    {
        public static int a(int index) => default;
        public static float c(int index) => default;
    }
}
