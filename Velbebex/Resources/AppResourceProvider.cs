namespace Velbebex.Resources
{
	/// <summary>
	/// Marks the assembly that holds the application's resources: AppResourceManager is given the
	/// assembly that defines this class.
	/// </summary>
	public class AppResourceProvider
	{
	}
}
