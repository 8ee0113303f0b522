/*
 * Checks that a device going away while the main window's view model is alive publishes a lightbox
 * opening event carrying a DeviceLostViewModel in its searching stage. It also checks that
 * cancelling recovery from the DeviceLostImpl window ends the recovery, publishes one closing
 * event and leaves no devices. Watch records both events into fields that the test reads after
 * each step.
 */
using System;
using System.Linq;
using AppKit;
using SerialDecodingViews;
using Velbebex.Common.Types.Events;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.IoC;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.MainWindow;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// The device lost dialog, shown by the main window's view model while the engine recovers its
    /// device.
    /// </summary>
    [Collection("Host")]
    public class EventsTests
    {
        /// <summary>
        /// Set by the opening event; null when no event arrives or its view model is of another
        /// kind.
        /// </summary>
        private DeviceLostViewModel shown;
        private int closed;

        public EventsTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            if (!container.IsRegistered<IEventPublisher>())
                container.Register<IEventPublisher>().Factory(type => new EventPublisher());
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
        }

        [Fact]
        public void LostDeviceShowsItsRecoveryUntilCancelled()
        {
            using (var main = new MainWindowViewModel())
            using (Watch())
            {
                var engine = VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>();
                engine.DeviceFound(0x1234, 1, 0x100);
                // Kept before DeviceGone so its recovery flag can still be read afterwards.
                var device = engine.Device;
                engine.DeviceGone(0x100);
                var window = new DeviceLostImpl(shown);
                Assert.Equal(DeviceRecoveryStage.Searching, shown.RecoveryStage);

                Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == "DeviceOpening.CancelRecovery").RaiseClicked();

                Assert.False(device.IsRecovering);
                Assert.Equal(1, closed);
                Assert.Empty(engine.Devices);
                Assert.False(new Velbebex.GarraRio.Dialogs.AboutBoxModel().Connected);
            }
        }

        private IDisposable Watch()
        {
            var events = VelbebexIoC.Default.Resolve<IEventPublisher>();
            // One CompositeDisposable ends both subscriptions together when the test's using block
            // closes.
            return new System.Reactive.Disposables.CompositeDisposable(
                events.GetEvent<LightboxOpeningEvent>().Subscribe(e => shown = e.DialogViewModel as DeviceLostViewModel),
                events.GetEvent<LightboxClosingEvent>().Subscribe(e => closed++));
        }
    }
}
