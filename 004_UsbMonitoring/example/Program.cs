namespace UsbMonitoring.Example
{
	using System;

	using Velbebex.Common.Dal.Connection;
	using Velbebex.Interop.MacOSX;
	using Velbebex.MVVM.IoC;

	/// <summary>
	/// Registers the platform types, lists the USB devices connected, then prints each device that
	/// arrives or leaves until a line is entered or the input ends.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			Bootstrap.RegisterTypes();

			var ioC = VelbebexIoC.Default;
			foreach (var device in ioC.Resolve<IUsbCollectionProvider>().DeviceCollection)
			{
				Console.WriteLine($"connected {device.VID}:{device.PID}");
			}

			if (!ioC.IsRegistered<IUsbEventsProvider>())
			{
				Console.WriteLine("USB events are not available");
				return;
			}

			var provider = ioC.Resolve<IUsbEventsProvider>();
			using (provider.UsbEvents.Subscribe(e => Console.WriteLine($"{(e.IsArrival ? "arrived" : "departed")} {e.DeviceInfo.VID}:{e.DeviceInfo.PID}")))
			{
				provider.Start();
				Console.WriteLine("watching; enter a line to stop");
				Console.ReadLine();
				provider.Stop();
			}
		}
	}
}
