namespace SerialDecodingViews
{
	/// <summary>
	/// Corner radii and spacing shared by indicators, buttons and panels.
	/// </summary>
	internal static class IndicatorStyle
	{
		public static int PaddingX = ConstantTable.a(111);
		public static int CornerRadius = ConstantTable.a(12);
		public static int FontSizeLarge = 4;
		public static int FontSizeMedium = 2;
		public static int FontSizeSmall = 0;
		public static int DefaultSpacing = 8;
	}
}
