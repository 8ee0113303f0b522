/*
 * Fills the shared container with the services the views resolve. Each service is checked with
 * IsRegistered first, so calling this again from every test class constructor, or after a test
 * registered its own, leaves existing registrations in place.
 */
using System.Reactive.Concurrency;
using SerialDecodingViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;

namespace Velbebex.Tests
{
    /// <summary>
    /// The services the views resolve from the shared container, as Bootstrapper registers them,
    /// each registered only when no test has registered it yet.
    /// </summary>
    internal static class ViewServices
    {
        public static void RegisterMissing()
        {
            var container = VelbebexIoC.Default;
            // ImmediateScheduler for both schedulers runs synchronized work inline on the calling
            // thread, so view updates finish before a test asserts.
            if (!container.IsRegistered<ISynchronizer>())
                container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, null));
            if (!container.IsRegistered<Localizer>())
                container.Register<Localizer>().Factory(type => new Localizer());
            if (!container.IsRegistered<ThemedCGImageIconProvider>())
                container.Register<ThemedCGImageIconProvider>().PreCreateInstance();
            if (!container.IsRegistered<ContextHelpIconProvider>())
                container.Register<ContextHelpIconProvider>();
            if (!container.IsRegistered<UpDownIconProvider>())
                container.Register<UpDownIconProvider>();
            if (!container.IsRegistered<OptionsPanelTabIconProvider>())
                container.Register<OptionsPanelTabIconProvider>();
            if (!container.IsRegistered<IPopupService>())
                container.Register<IPopupService>().Factory(type => new PopupServiceImpl());
        }
    }
}
