using System;
using System.IO;

namespace Velbebex.Common.Preferences
{
	/// <summary>
	/// The user's preferences file, in the folder VELBEBEX_PREFERENCES_DIR names or else in
	/// "Velbebex" under the user's application data folder (~/.config here).
	/// </summary>
	public static class UserPreferences
	{
		public const string FolderVariable = "VELBEBEX_PREFERENCES_DIR";

		public static PreferencesFile PreferencesFile { get; private set; }

		public static string PreferencesPath => PreferencesFile?.Path;

		/// <summary>Opens the named preferences file, reading what it holds.</summary>
		public static void SetPreferenceFile(string name)
		{
			var folder = Environment.GetEnvironmentVariable(FolderVariable);
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Velbebex");
			PreferencesFile = new PreferencesFile(Path.Combine(folder, name + ".xml"));
		}

		public static void Save()
		{
			PreferencesFile.Save();
		}
	}
}
