using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.Common.Dal.Connection;
using Velbebex.Common.Types.Events;
using Velbebex.Interfaces.Analytics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Analytics;
using Velbebex.Services.EventPublishers;

namespace Velbebex.ViewModels
{
    /// <summary>
    /// The view-model layer's part of the start: Begin, RegisterFundamentalTypes,
    /// RegisterModelTypes and Initialise in that order, and ShutDown at quit.
    /// </summary>
    public static class Bootstrap
    {
        private static readonly List<ViewModelBase> liveViewModels = new List<ViewModelBase>();

        private static IDisposable deviceConnection;

        /// <summary>
        /// True from Initialise until ShutDown.
        /// </summary>
        public static bool IsRunning { get; private set; }

        /// <summary>
        /// Starts the analytics session with the environment registered before it.
        /// </summary>
        public static void Begin()
        {
            AnalyticsReporter.BeginSession(VelbebexIoC.Default.Resolve<IEnvironment>());
        }

        /// <summary>
        /// The types every view model may ask for: the localiser and the event publisher.
        /// </summary>
        public static void RegisterFundamentalTypes()
        {
            var container = VelbebexIoC.Default;
            container.Register<Localizer>().Factory(type => new Localizer());
            container.Register<IEventPublisher, EventPublisher>();
        }

        /// <summary>
        /// The engine the view models ask, as created by the engine's own bootstrap.
        /// </summary>
        public static void RegisterModelTypes()
        {
            VelbebexIoC.Default.Register<Velbebex.GarraRio.B>().Factory(type => Velbebex.GarraRio.Bootstrap.b());
        }

        public static void Initialise()
        {
            IsRunning = true;
            deviceConnection = WatchDeviceConnection();
        }

        /// <summary>
        /// The engine is told of each USB device, when USB events are watched: those found at the
        /// start, then each arrival and departure, until ShutDown.
        /// </summary>
        private static IDisposable WatchDeviceConnection()
        {
            var container = VelbebexIoC.Default;
            if (!container.IsRegistered<Velbebex.GarraRio.B>() || !container.IsRegistered<IUsbEventsProvider>() || !container.IsRegistered<IUsbCollectionProvider>())
                return null;
            var engine = container.Resolve<Velbebex.GarraRio.B>();
            void Found(UsbInfo info) => engine.DeviceFound(ushort.Parse(info.VID), ushort.Parse(info.PID), info.LocationId);
            foreach (var found in container.Resolve<IUsbCollectionProvider>().DeviceCollection)
                Found(found);
            var usb = container.Resolve<IUsbEventsProvider>();
            var subscription = usb.UsbEvents.Subscribe(e =>
            {
                if (e.IsDeparture)
                    engine.DeviceGone(e.DeviceInfo.LocationId);
                else
                    Found(e.DeviceInfo);
            });
            usb.Start();
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                usb.Stop();
            });
        }

        /// <summary>
        /// A view model that lives as long as the program registers itself here, so ShutDown
        /// disposes it.
        /// </summary>
        public static void Track(ViewModelBase viewModel)
        {
            lock (liveViewModels)
                liveViewModels.Add(viewModel);
        }

        /// <summary>
        /// Disposes the view models that live as long as the program. A second call does nothing.
        /// </summary>
        public static void ShutDown()
        {
            ViewModelBase[] viewModels;
            lock (liveViewModels)
            {
                if (!IsRunning)
                    return;
                IsRunning = false;
                deviceConnection?.Dispose();
                deviceConnection = null;
                viewModels = liveViewModels.ToArray();
                liveViewModels.Clear();
            }
            foreach (var viewModel in viewModels)
                viewModel.Dispose();
        }

        /// <summary>
        /// Exceptions from work the synchronizer runs with no caller to return to: they are
        /// written to the error output and the program carries on.
        /// </summary>
        public static void SynchronizedExceptionHandler(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}
