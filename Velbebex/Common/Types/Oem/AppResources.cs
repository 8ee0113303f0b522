namespace Velbebex.Common.Types.Oem
{
	/// <summary>
	/// The names the application's resources are found under: the resource set in the application's
	/// assembly, and the OEM assembly that may stand beside the program to override it.
	/// </summary>
	public static class AppResources
	{
		public static string ResourceName { get; private set; }

		public static string OemFileName { get; private set; }

		public static void Initialise(string resourceName, string oemFileName)
		{
			ResourceName = resourceName;
			OemFileName = oemFileName;
		}
	}
}
