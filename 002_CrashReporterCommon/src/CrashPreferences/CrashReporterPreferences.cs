/*
 * Keeps the crash reporter's restart-application flag in memory, reading it from the
 * crashpreferences section when constructed and handing each change straight to the preferences
 * file. Writing the file out is a separate step through SavePreferences, which calls
 * UserPreferences.Save.
 */
using System;
using Velbebex.Common.Preferences;

namespace CrashReporter.Common.CrashPreferences
{
    public class CrashReporterPreferences
    {
        private static string RestartAppKey = "RestartApplication";
        private bool _restartApp;
        public event Action<bool> RestartApplicationChanged;

        public CrashReporterPreferences()
        {
            ReadAll();
        }

        public bool RestartApp
        {
            get { return _restartApp; }
            set
            {
                // Equal values are ignored, so setting the same value again writes nothing.
                if (_restartApp != value)
                {
                    _restartApp = value;
                    UserPreferences.PreferencesFile.SetValue("crashpreferences", RestartAppKey, value);
                }
            }
        }

        public void SavePreferences()
        {
            UserPreferences.Save();
        }

        public string GetFilePath()
        {
            return UserPreferences.PreferencesPath;
        }

        private void ReadAll()
        {
            _restartApp = UserPreferences.PreferencesFile.GetBool("crashpreferences", RestartAppKey, true);

            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a subscriber detaches in between.
            var dlgt = RestartApplicationChanged;
            if (dlgt != null)
                dlgt(_restartApp);
        }
    }
}
