/*
 * Loads application resources through AppResources from Oem.dll and selects crashpreferences as
 * the file that UserPreferences works on.
 */
using Velbebex.Common.Preferences;
using Velbebex.Common.Types.Oem;

namespace CrashReporter.Common
{
    public static class Bootstrap
    {
        public static void InitialiseResources()
        {
            AppResources.Initialise("Velbebex.GarraRio", "Oem.dll");
            UserPreferences.SetPreferenceFile("crashpreferences");
        }
    }
}
