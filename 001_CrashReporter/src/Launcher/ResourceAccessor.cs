namespace Launcher
{
	/// <summary>
	/// The code's numbers (window style, sizes, offsets, font size) sit behind indexes in a table
	/// that is hidden and was not recovered: every index gives the type's default.
	/// </summary>
	static class ResourceAccessor
	{
		public static int GetInt(int index)
		{
			return default;
		}
	}
}
