// Stand-in for the macOS framework type Foundation.NSBundle, headless: the main bundle's information is the entry
// assembly's (its copyright for NSHumanReadableCopyright, its version for CFBundleShortVersionString).
using System.Reflection;

namespace Foundation
{
	public partial class NSBundle : NSObject
	{
		static NSBundle main;

		public static NSBundle MainBundle => main ??= new NSBundle ();

		/// <summary>The value under the key, or null when the bundle has none.</summary>
		public virtual NSObject ObjectForInfoDictionary (string key)
		{
			var assembly = Assembly.GetEntryAssembly ();
			string value = key switch {
				"NSHumanReadableCopyright" => assembly?.GetCustomAttribute<AssemblyCopyrightAttribute> ()?.Copyright ?? string.Empty,
				"CFBundleShortVersionString" => assembly?.GetName ().Version?.ToString (),
				_ => null
			};
			return value == null ? null : new NSString (value);
		}
	}
}
