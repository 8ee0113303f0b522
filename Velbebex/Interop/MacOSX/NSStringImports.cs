namespace Velbebex.Interop.MacOSX
{
    /// <summary>
    /// The IOKit names passed to the native calls as strings.
    /// </summary>
    public static class NSStringImports
    {
        public const string kIOUSBDeviceClassName = "IOUSBDevice";

        public const string kIOPublishNotification = "IOServicePublish";

        public const string kIOTerminatedNotification = "IOServiceTerminate";
    }
}
