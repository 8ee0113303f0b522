/*
 * Publishes USB events as observable streams of arrivals, departures and all events, and can be
 * started, stopped and asked whether it is active.
 */
using System;

namespace Velbebex.Common.Dal.Connection
{
    public interface IUsbEventsProvider
    {
        IObservable<IUsbEvent> Arrivals { get; }

        IObservable<IUsbEvent> Departures { get; }

        IObservable<IUsbEvent> UsbEvents { get; }

        bool IsActive { get; }

        void Start();

        void Stop();
    }
}
