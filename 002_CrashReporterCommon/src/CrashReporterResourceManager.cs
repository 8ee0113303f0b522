/*
 * Supplies localised crash-dialog text and images for one culture. Each ID is looked up in the OEM
 * resources, and built-in English defaults are used when the lookup throws
 * ResourceNotFoundException. The constructor builds the resource manager, fills the defaults, then
 * resolves the application name. Every later string result has that name put in place of the
 * {ApplicationName} token. Url and UploadPath are constants for callers that send reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Velbebex.Resources;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace CrashReporter.Common
{
    public class CrashReporterResourceManager
    {
        /// <summary>
        /// Defaults keep the {ApplicationName} token, which GetLocalisedObject replaces on the way
        /// out.
        /// </summary>
        private const string DefaultCrashTitle = "{ApplicationName} Crash Report";
        private const string DefaultAppCrashedMsg = "{ApplicationName} has encountered a problem and needs to close. We are sorry for the inconvenience.";
        private const string DefaultAppCrashedReportMsg = "We have created an error report that you can send to help us improve {ApplicationName}. The report contains no personally identifiable information.";
        private const string DefaultAppCrashedHyperlinkMsg = "To see what this report contains, ";
        private const string DefaultRestartMsg = "Restart {ApplicationName}";
        private const string DefaultSendNow = "Send Now";
        private const string DefaultDontSend = "Don't Send";
        private const string DefaultClickHere = "click here";
        private const string DefaultFileNotFound = "File not found";

        public const string Url = "https://crashreport.vendor.example";
        public const string UploadPath = "/api/upload";

        /// <summary>
        /// The resource IDs below are the keys both for the OEM lookup and for _defaultValues.
        /// </summary>
        public const string ResIdCrashReporterTitle = "CommonTerms.CrashReporterTitle";
        public const string ResIdAppName = "CommonTerms.ApplicationName";

        public const string ResIdAppCrashedMsg = "CommonTerms.ApplicationCrashedMessage";
        public const string ResIdAppCrashedReportMsg = "CommonTerms.ApplicationCrashedReportMessage";
        public const string ResIdAppCrashedHyperlinkMsg = "CommonTerms.ApplicationCrashedHyperlinkMessage";
        public const string ResIdRestartMsg = "CommonTerms.RestartMessage";

        public const string ResIdSendNow = "CommonTerms.SendNow";
        public const string ResIdDontSend = "CommonTerms.DontSend";
        public const string ResIdClickHere = "CommonTerms.ClickHere";
        public const string ResIdAppIcon = "CommonTerms.ApplicationIcon";
        public const string ResIdFileNotFound = "CommonTerms.FileNotFound";

        private readonly string _appName;
        private readonly CultureInfo _culture;
        private readonly IAppResourceManager _appResources;
        /// <summary>
        /// Maps each resource ID to its fallback; filled once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly Dictionary<string, object> _defaultValues = new Dictionary<string, object>();

        /// <summary>
        /// A null or empty fallbackAppTitle makes "Garrario 7" the default application name.
        /// </summary>
        public CrashReporterResourceManager(
            CultureInfo culture, 
            string oemPath = "Oem.dll",
            string fallbackAppTitle = null)
        {
            _culture = culture;

            _appResources = GetAppResourceManager(oemPath);

            // Defaults must exist before the name is resolved, otherwise a missing ApplicationName
            // resource would give null instead of the fallback title.
            PopulateResDictionary(fallbackAppTitle);

            // _appName is still null during this call, and string.Replace with a null new value
            // removes the token, so a name containing {ApplicationName} loses it.
            _appName = (string)GetLocalisedObject(ResIdAppName);
        }

        private void PopulateResDictionary(string fallbackAppTitle)
        {
            _defaultValues.Add(ResIdCrashReporterTitle, DefaultCrashTitle);
            // For example, fallbackAppTitle "My App" becomes the name, while null or "" gives
            // "Garrario 7".
            _defaultValues.Add(ResIdAppName, string.IsNullOrEmpty(fallbackAppTitle) ? "Garrario 7" : fallbackAppTitle);

            _defaultValues.Add(ResIdAppCrashedMsg, DefaultAppCrashedMsg);
            _defaultValues.Add(ResIdAppCrashedReportMsg, DefaultAppCrashedReportMsg);
            _defaultValues.Add(ResIdAppCrashedHyperlinkMsg, DefaultAppCrashedHyperlinkMsg);
            _defaultValues.Add(ResIdRestartMsg, DefaultRestartMsg);

            _defaultValues.Add(ResIdSendNow, DefaultSendNow);
            _defaultValues.Add(ResIdDontSend, DefaultDontSend);
            _defaultValues.Add(ResIdClickHere, DefaultClickHere);
            // The icon has no built-in fallback, so a missing icon resource comes back as null.
            _defaultValues.Add(ResIdAppIcon, null);
            _defaultValues.Add(ResIdFileNotFound, DefaultFileNotFound);
        }

        private IAppResourceManager GetAppResourceManager(string oemPath)
        {
            // Passes the assembly defining AppResourceProvider, the OEM path and the public key of
            // the executing assembly to AppResourceManager.
            var assembly = Assembly.GetExecutingAssembly();
            var resourceManager = Assembly.GetAssembly(typeof(AppResourceProvider));
            return new AppResourceManager(resourceManager, oemPath, assembly.GetName().GetPublicKey(), null);
        }

        public object GetLocalisedObject(string resId)
        {
            try
            {
                object ret = _appResources.GetResource(resId, _culture, true);
                // Only strings are rewritten: with _appName "Garrario 7", "Restart
                // {ApplicationName}" returns "Restart Garrario 7", while images or other objects
                // pass through unchanged.
                if (ret is string s)
                    return s.Replace("{ApplicationName}", _appName);
                return ret;
            }
            catch (ResourceNotFoundException)
            {
                // Unknown IDs with no default give null rather than an exception. Defaults get
                // "{ApplicationName}" replaced as found strings do.
                var ret = _defaultValues.ContainsKey(resId) ? _defaultValues[resId] : null;
                if (ret is string s)
                    return s.Replace("{ApplicationName}", _appName);
                return ret;
            }
        }
    }
}
