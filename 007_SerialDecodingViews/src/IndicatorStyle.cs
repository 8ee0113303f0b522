namespace SerialDecodingViews
{
	/// <summary>
	/// Corner radii and spacing shared by indicators, buttons and panels.
	/// </summary>
	internal static class IndicatorStyle
	{
		public static int PaddingX = ConstantTable.a(111);
		public static int CornerRadius = ConstantTable.a(12);
		public static int CornerRadiusLarge = 4;
		public static int CornerRadiusMedium = 2;
		public static int CornerRadiusSmall = 0;
		public static int DefaultSpacing = 8;
	}
}
