/*
 * One USB device's arrival or departure, with its device information and a time stamp.
 */
namespace Velbebex.Common.Dal.Connection
{
    public interface IUsbEvent
    {
        UsbInfo DeviceInfo { get; }

        bool IsArrival { get; }

        bool IsDeparture { get; }

        long TimeStamp { get; }
    }
}
