using System;
using System.Configuration;
using System.Reflection;

namespace Velbebex.Services.Updates
{
    /// <summary>
    /// Whether a newer version than the one running is available. No update server is called:
    /// the setting AvailableSoftwareVersion names the available version, and ReleaseNotes its
    /// notes; with no setting, none is available.
    /// </summary>
    public static class UpdateCheck
    {
        public static Version InstalledVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);

        /// <summary>
        /// The newer version and its notes, or null when there is none.
        /// </summary>
        public static (Version Version, string ReleaseNotes)? FindUpdate()
        {
            if (!Version.TryParse(ConfigurationManager.AppSettings["AvailableSoftwareVersion"], out var available) || available <= InstalledVersion)
                return null;
            return (available, ConfigurationManager.AppSettings["ReleaseNotes"] ?? string.Empty);
        }
    }
}
