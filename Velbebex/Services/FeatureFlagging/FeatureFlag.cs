using System;
using System.Collections.Generic;
using System.Configuration;

namespace Velbebex.Services.FeatureFlagging
{
    /// <summary>
    /// Feature flags by name. A flag is on or off as its provider says; with no provider, or a
    /// flag the provider does not know, the caller's default holds.
    /// </summary>
    public static class FeatureFlag
    {
        private static Func<string, string> provider;

        /// <summary>
        /// Flags are read from the appSettings of the application's config file, one key a flag,
        /// its value true or false.
        /// </summary>
        public static void RegisterAppConfigFeaturesFlagProvider()
        {
            provider = name => ConfigurationManager.AppSettings[name];
        }

        /// <summary>
        /// The flag's value as its provider gives it, or null.
        /// </summary>
        public static string GetValue(string name)
        {
            return provider?.Invoke(name);
        }

        public static bool IsEnabled(string name, bool defaultValue)
        {
            var value = provider?.Invoke(name);
            bool enabled;
            return bool.TryParse(value, out enabled) ? enabled : defaultValue;
        }
    }
}
