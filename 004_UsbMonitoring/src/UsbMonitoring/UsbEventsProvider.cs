/*
 * Relays the shared device monitor's events through one subject, which callers observe whole or
 * split into arrivals and departures. Start subscribes the subject to the monitor's event stream,
 * then starts the monitor. Stop disposes that subscription and stops the monitor. IsActive guards
 * both, so repeated calls do nothing.
 */
namespace UsbMonitoring
{
	using System;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;

	using Velbebex.Common.Dal.Connection;
	using Velbebex.MVVM.IoC;

	internal sealed class UsbEventsProvider : IUsbEventsProvider, IDisposable
	{
		private readonly UsbDeviceMonitor monitor = UsbDeviceMonitor.GetInstance();

		private readonly ISubject<IUsbEvent> subject = new Subject<IUsbEvent>();

		public UsbEventsProvider()
		{
			// If the monitor reports an error, the provider unregisters itself from the container.
			// Dispose does nothing here, because the provider was never started.
			if (this.monitor.GetLastError() != 0)
			{
				VelbebexIoC.Default.UnRegister<UsbEventsProvider>();
				this.Dispose();
			}
		}

		public IObservable<IUsbEvent> Arrivals => Observable.Where(this.subject, _ => _.IsArrival);

		public IObservable<IUsbEvent> Departures => Observable.Where(this.subject, _ => _.IsDeparture);

		public bool IsActive { get; private set; }

		public IObservable<IUsbEvent> UsbEvents => this.subject;

		public void Start()
		{
			if (this.IsActive) return;

			this.IsActive = true;

			this.subscription = UsbDeviceMonitor.GetInstance().GetEvents().Subscribe(this.subject);

			UsbDeviceMonitor.GetInstance().TryStart();
		}

		public void Stop()
		{
			if (!this.IsActive) return;

			this.IsActive = false;

			this.subscription?.Dispose();

			UsbDeviceMonitor.GetInstance().Stop();
		}

		public void Dispose()
		{
			if (this.IsActive) this.Stop();
		}

		private IDisposable subscription;
	}
}
