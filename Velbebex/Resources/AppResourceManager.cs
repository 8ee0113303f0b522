using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Velbebex.Common.Types.Oem;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace Velbebex.Resources
{
	/// <summary>
	/// Looks resources up by id and culture: first in the OEM assembly, when one is at oemPath and
	/// carries the given public key, then in the application's resource assembly. Both hold their
	/// resources under the name AppResources was initialised with, unless another is given.
	/// </summary>
	public class AppResourceManager : IAppResourceManager
	{
		private readonly ResourceManager[] _managers;

		public AppResourceManager(Assembly resourceAssembly, string oemPath, byte[] publicKey, string resourceName)
		{
			var name = resourceName ?? AppResources.ResourceName;
			var oem = LoadOem(oemPath ?? AppResources.OemFileName, publicKey);
			_managers = new[] { oem, resourceAssembly }
				.Where(a => a != null)
				.Select(a => new ResourceManager(name, a))
				.ToArray();
		}

		private static Assembly LoadOem(string oemPath, byte[] publicKey)
		{
			if (string.IsNullOrEmpty(oemPath) || !File.Exists(oemPath))
				return null;
			var path = Path.GetFullPath(oemPath);
			var oemKey = AssemblyName.GetAssemblyName(path).GetPublicKey() ?? Array.Empty<byte>();
			if (!oemKey.SequenceEqual(publicKey ?? Array.Empty<byte>()))
				return null;
			return Assembly.LoadFrom(path);
		}

		public object GetResource(string id, CultureInfo culture, bool throwIfNotFound)
		{
			foreach (var manager in _managers)
			{
				try
				{
					var resource = manager.GetObject(id, culture);
					if (resource != null)
						return resource;
				}
				catch (MissingManifestResourceException)
				{
				}
			}
			if (throwIfNotFound)
				throw new ResourceNotFoundException(id);
			return null;
		}
	}
}
