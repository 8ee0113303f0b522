/*
 * An immutable record of one device arrival or departure, with its time.
 */
namespace UsbMonitoring
{
	using System;

	using Velbebex.Common.Dal.Connection;
	using Velbebex.Common.Dal.Management;

	internal sealed class UsbEvent : IUsbEvent
	{
		public UsbInfo DeviceInfo { get; }

		public bool IsArrival { get; }

		public bool IsDeparture { get; }

		public long TimeStamp { get; }

		public UsbEvent(UsbInfo info, bool arrival, long timestamp = default)
		{
			this.DeviceInfo = info;
			this.IsArrival = arrival;
			// Departure is the negation of arrival, so exactly one flag is true.
			this.IsDeparture = arrival is false;

			// A zero timestamp, which is the default, means none was given, so the current time is
			// used as a UTC file time.
			this.TimeStamp = timestamp != 0 ? timestamp : DateTime.Now.ToFileTimeUtc();
		}
	}
}
