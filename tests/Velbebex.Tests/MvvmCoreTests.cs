/*
 * Tests the container, the synchronizer and the view locator from Velbebex.MVVM. Each test builds
 * its own instances instead of using the shared default container. This leaves them free of the
 * global state the Cocoa and decoding tests share, so the class is outside the "Host" collection.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Xunit;

namespace Velbebex.Tests
{
    public class MvvmCoreTests
    {
        private interface IService { }

        private sealed class Service : IService { }

        private sealed class SampleViewModel : ViewModelBase { }

        private sealed class SampleView
        {
            public SampleView(SampleViewModel viewModel, string title)
            {
                ViewModel = viewModel;
                Title = title;
            }

            public SampleViewModel ViewModel { get; }

            public string Title { get; }
        }

        [Fact]
        public void FactoryMakesOneInstancePerName()
        {
            var container = new VelbebexIoC();
            var made = 0;
            // The factory counts its calls, so the test can tell a reused instance from a newly
            // made one.
            container.Register<IService, Service>().Factory(type => { made++; return Activator.CreateInstance(type); });

            var first = container.Resolve<IService>();

            // Resolving with this name is expected to return the instance the unnamed Resolve
            // made. Another name makes a second instance, which brings the count to 2.
            Assert.Same(first, container.Resolve<IService>("VelbebexIoC.DefaultInstanceName"));
            Assert.NotSame(first, container.Resolve<IService>("PRESENTATION"));
            Assert.Equal(2, made);
        }

        [Fact]
        public void PreCreatedInstanceIsMadeAtRegistration()
        {
            var container = new VelbebexIoC();
            var made = 0;
            // PreCreateInstance is expected to call the factory during registration. The later
            // Resolve then reuses that instance, so the count stays at 1.
            container.Register<Service>().Factory(type => { made++; return new Service(); }).PreCreateInstance();

            Assert.Equal(1, made);
            container.Resolve<Service>();
            Assert.Equal(1, made);
        }

        [Fact]
        public void UnregisteredTypeNoLongerResolves()
        {
            var container = new VelbebexIoC();
            container.Register<IService, Service>();

            container.UnRegister<IService>();

            Assert.False(container.IsRegistered<IService>());
            // After UnRegister, resolving the type throws InvalidOperationException instead of
            // returning null.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<IService>());
        }

        [Fact]
        public void SynchronizerRunsWorkOnTheMainSchedulerAndHandsOnItsExceptions()
        {
            // An EventLoopScheduler runs its work on one thread of its own, which plays the main
            // thread here. The thread pool serves as the background scheduler.
            using (var main = new EventLoopScheduler())
            using (var handled = new ManualResetEventSlim())
            {
                Exception caught = null;
                // The error handler records the exception and signals, so the test can wait for
                // work that fails on another thread.
                var synchronizer = new Synchronizer(main, ThreadPoolScheduler.Instance, e => { caught = e; handled.Set(); });

                // Result blocks until the main scheduler has run the delegate. It is expected to
                // report true there and false on the test thread.
                Assert.True(synchronizer.InvokeOnMainThreadAsync(() => synchronizer.IsOnUiThread()).Result);
                Assert.False(synchronizer.IsOnUiThread());

                // The throw happens on the main scheduler's thread, and the exception is expected
                // to reach the handler rather than the caller. The wait gives up after 5 seconds.
                synchronizer.InvokeOnMainThread(() => throw new InvalidOperationException("on main"));
                Assert.True(handled.Wait(5000));
                Assert.Equal("on main", caught.Message);
            }
        }

        [Fact]
        public void ViewLocatorMakesTheRegisteredViewFromTheViewModelAndArguments()
        {
            var locator = new ViewLocator();
            locator.Register<SampleViewModel, SampleView>();
            var viewModel = new SampleViewModel();

            // The arguments after the view model type are expected to go to the view's constructor
            // in order, here the view model and the title "main".
            var view = Assert.IsType<SampleView>(locator.CreateView(viewModel.GetType(), viewModel, "main"));

            Assert.Same(viewModel, view.ViewModel);
            Assert.Equal("main", view.Title);
            // A view model type with no registered view yields null rather than an exception.
            Assert.Null(locator.CreateView(typeof(string), "unregistered"));
        }
    }
}
