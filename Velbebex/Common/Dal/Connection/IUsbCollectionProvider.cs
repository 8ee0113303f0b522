/*
 * Supplies the information of a sequence of USB devices.
 */
using System.Collections.Generic;

namespace Velbebex.Common.Dal.Connection
{
    public interface IUsbCollectionProvider
    {
        IEnumerable<UsbInfo> DeviceCollection { get; }
    }
}
