using System.Globalization;

namespace Velbebex.Resources.Interfaces
{
	public interface IAppResourceManager
	{
		/// <summary>
		/// The resource with the given id for the culture; when it is not found, throws
		/// ResourceNotFoundException if throwIfNotFound is set, and gives null otherwise.
		/// </summary>
		object GetResource(string id, CultureInfo culture, bool throwIfNotFound);
	}
}
