namespace SerialDecodingViews
{
    /// <summary>
    /// The code's numbers, hidden behind indexes. The table is hidden and was not recovered: every
    /// index gives the type's default.
    /// </summary>
    internal static class ConstantTable
    {
        public static int a(int index) => default;
        public static float c(int index) => default;
        public static double d(int index) => default;
        public static int Get(int index) => default;
        public static int GetInt(int index) => default;
        public static int GetInt32(int index) => default;
        public static float GetFloat(int index) => default;
        public static float GetSingle(int index) => default;
        public static double GetDouble(int index) => default;
        public static double GetReal(int index) => default;
        public static int GetValue(int index) => default;
    }
}
