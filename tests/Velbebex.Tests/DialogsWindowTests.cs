using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using VelbebexTechMacDriver;
using Xunit;

namespace Velbebex.Tests
{
    [Collection("Host")]
    public class DialogsWindowTests
    {
        private readonly ViewLocator locator = new ViewLocator();

        public DialogsWindowTests()
        {
            var container = VelbebexIoC.Default;
            container.Register<Localizer>().Factory(type => new Localizer());
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, e => throw e));
            container.Register<IViewLocator>().Factory(type => locator);
            Velbebex.Interop.Common.Bootstrap.RegisterDrawing();
            // The views of this area, as Bootstrapper.RegisterViewModels maps them.
            locator.Register<DeviceItemViewModel, DeviceItemView>();
            locator.Register<RecentFileItemViewModel, RecentFileItemButton>();
        }

        private static IEnumerable<NSView> Tree(NSView view) => new[] { view }.Concat(view.Subviews.SelectMany(Tree));

        [Fact]
        public void PressingRecentFileLoadsItOnceAndEndsTheDialog()
        {
            var loaded = new List<string>();
            var dialog = new RecentFilesDialogViewModel(new[] { "/tmp/a.data", "/tmp/b.data" }, loaded.Add, () => { });
            var button = (RecentFileItemButton)locator.CreateView(dialog.RecentFileItems[1]);

            button.MouseDown(null);
            button.MouseDown(null);
            button.MouseUp(null);

            Assert.Equal(new[] { "/tmp/b.data" }, loaded);
            Assert.True(dialog.IsClosed);
            Assert.Equal(NSCellStateValue.Off, button.State);
        }

        [Fact]
        public void DeviceSelectionShowsEachDeviceAndCancelCloses()
        {
            var devices = new[] { "A", "B" }.Select(s => new DeviceItemViewModel("Model", "Variant", s, "IconsImages.Device", false, DeviceState.AVAILABLE, d => { }));
            var viewModel = new DeviceSelectionViewModel(devices);
            var window = new DeviceSelectionWindow(viewModel);
            window.MakeKeyAndOrderFront(null);

            Assert.Equal(2, Tree(window.ContentView).OfType<DeviceItemView>().Count());
            Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == "CommonTerms.Cancel").RaiseClicked();

            Assert.True(viewModel.IsClosed);
            Assert.False(window.IsVisible);
        }
    }
}
