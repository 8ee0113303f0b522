using Velbebex.Common.Dal.Management;

namespace Velbebex.Common.Dal.Connection
{
    /// <summary>
    /// A USB device, made from the "vendor:product" text of its ids. VID and PID stay null, and the
    /// series unknown, when the text is not two 16-bit numbers.
    /// </summary>
    public sealed class UsbInfo
    {
        public UsbInfo(string vidPid)
        {
            var ids = vidPid?.Split(':');
            if (ids?.Length == 2 && ushort.TryParse(ids[0], out _) && ushort.TryParse(ids[1], out var product))
            {
                VID = ids[0];
                PID = ids[1];
                Series = (DeviceSeries)product;
            }
            else
            {
                Series = DeviceSeries.Unknown;
            }
        }

        public string VID { get; }

        public string PID { get; }

        public DeviceSeries Series { get; }

        /// <summary>
        /// Where the device is plugged in, as IOKit numbers it; 0 until the monitor reads it.
        /// </summary>
        public uint LocationId { get; set; }

        /// <summary>
        /// Nothing in the code sets it: no device is known to have failed.
        /// </summary>
        public bool IsVirginFailed { get; }
    }
}
