/*
 * Lists the devices currently connected through the shared device monitor, yielding nothing when
 * the monitor reports an error.
 */
namespace UsbMonitoring
{
	using System.Collections.Generic;
	using System.Linq;

	using Velbebex.Common.Dal.Connection;
	using Velbebex.Common.Dal.Management;

	internal sealed class UsbCollectionProvider : IUsbCollectionProvider
	{
		public IEnumerable<UsbInfo> DeviceCollection
		{
			get
			{
				var monitor = UsbDeviceMonitor.GetInstance();
				if (monitor.GetLastError() == 0)
				{
					// The iterator runs on each enumeration. It keeps devices whose series is not
					// -1, plus those flagged IsVirginFailed.
					foreach (var item in monitor.GetConnectedDevices().Where(info => (int)info.Series != -1 || info.IsVirginFailed))
					{
						yield return item;
					}
				}
				else yield break;
			}
		}
	}
}
