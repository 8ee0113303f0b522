/*
 * Registers the macOS services with the default container at startup. The color mixer and common
 * drawing types are always registered. When the USE_FAKES app setting is true, registration stops
 * there, so the USB providers, window raising and process launch services stay unregistered.
 */
namespace Velbebex.Interop.MacOSX
{
	using System;
	using System.Configuration;
	using System.Runtime.InteropServices;

	using Velbebex.Common.Dal.Connection;
	using Velbebex.Common.Types.Drawing.Interfaces;
	using Velbebex.Interfaces.ProcessLaunch;
	using Velbebex.Interfaces.WindowServices;
	using Velbebex.Interop.Common.Drawing;
	using Velbebex.MVVM.IoC;

	using UsbMonitoring;

	public static class Bootstrap
	{
		[DllImport("libiomp5.dylib")]
		internal static extern int kmp_get_library();

		public static void RegisterTypes()
		{
			var ioC = VelbebexIoC.Default;

			_ = ioC.Register<IColorMixer, VelbebexCVColorMixer>().Factory(_ => new VelbebexCVColorMixer(1, 1, 0, 2));

			Common.Bootstrap.RegisterDrawing();

			if (IsFakes()) return;

			_ = ioC
				.Register<IUsbEventsProvider, UsbEventsProvider>()
				.PreCreateInstance();

			_ = ioC
				.Register<IUsbCollectionProvider, UsbCollectionProvider>();

			// The result is discarded. Calling this requires libiomp5.dylib to load, and the call
			// throws DllNotFoundException if the library is absent.
			kmp_get_library();

			_ = ioC
				.Register<IMainWindowRaiseService, MainWindowRaiseService>();

			_ = ioC
				.Register<IProcessLaunch, ProcessLaunchService>();
		}

		private static bool IsFakes()
		{
			const string FAKES = @"USE_FAKES";

			var setting = ConfigurationManager.AppSettings[FAKES];
			// A missing setting, or any value other than "true" in any letter case, means the real
			// services are registered.
			if (setting is null) return false;
			return setting.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
		}
	}
}
