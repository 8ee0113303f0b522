using System;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>
    /// What foots each printed page: when it was printed, the company, its address, the program
    /// and its version, and the device.
    /// </summary>
    public class PrintFooterComponents
    {
        public PrintFooterComponents(DateTime timestamp, string company, string contactUrl, string applicationName, string version, string device)
        {
            Timestamp = timestamp;
            Company = company;
            ContactUrl = contactUrl;
            ApplicationName = applicationName;
            Version = version;
            Device = device;
        }

        public DateTime Timestamp { get; }
        public string Company { get; }
        public string ContactUrl { get; }
        public string ApplicationName { get; }
        public string Version { get; }
        public string Device { get; }
    }
}
