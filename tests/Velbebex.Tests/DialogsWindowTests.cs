/*
 * Drives the Mac dialog windows by building them from their view models, pressing their controls
 * in code and checking the callbacks, view model state and window visibility that result. The
 * constructor fills the shared VelbebexIoC.Default container with a localizer, an immediate
 * synchronizer and this instance's ViewLocator with its view mappings, so tests build their views
 * through that locator. Dialogs that view models open themselves go through LocatedDialogs, which
 * keeps the last window shown for the test to press. ConnectDevices registers it as the dialog
 * service, as does the maths channel test, and Dispose removes that registration again.
 */
using System;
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
using Velbebex.Common.Types.Events;
using Velbebex.GarraRio.Dialogs;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.ColorPicker;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.Common.Types.Drawing;
using VelbebexTechMacDriver;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Every test class that changes VelbebexIoC.Default carries the same collection name, so xUnit
    /// runs them one after another instead of in parallel.
    /// </summary>
    [Collection("Host")]
    public class DialogsWindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh locator and the
        /// constructor points the container's IViewLocator at it again.
        /// </summary>
        private readonly ViewLocator locator = new ViewLocator();
        private readonly LocatedDialogs dialogs = new LocatedDialogs();

        public DialogsWindowTests()
        {
            var container = VelbebexIoC.Default;
            container.Register<Localizer>().Factory(type => new Localizer());
            // Both schedulers run work inline on the calling thread, so a press has taken effect
            // by the next assertion, and an error is rethrown into the test instead of being lost.
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, e => throw e));
            // The factory hands back this instance's locator, so LocatedDialogs, which resolves
            // IViewLocator at show time, uses the mappings below.
            container.Register<IViewLocator>().Factory(type => locator);
            Velbebex.Interop.Common.Bootstrap.RegisterDrawing();
            ViewServices.RegisterMissing();
            // The views of this area, as Bootstrapper.RegisterViewModels maps them.
            locator.Register<DeviceItemViewModel, DeviceItemView>();
            locator.Register<DeviceSelectionViewModel, DeviceSelectionWindow>();
            locator.Register<RecentFileItemViewModel, RecentFileItemButton>();
            locator.Register<RecentFilesDialogViewModel, RecentFilesWindow>();
            locator.Register<TabbedLightboxViewModel, GuidedFlowWindow>();
            locator.Register<ColorViewModel, ColorPickerWindow>();
            locator.Register<ColorButtonViewModel, ColorButtonView>();
            locator.Register<SaveFileProcessViewModel, SaveFileWindow>();
            locator.Register<FileTypeAutoCompleteListBoxViewModel, FileTypeAutoCompleteListBox>();
            locator.Register<TestAndMeasurementDialogComponentViewModel, TestAndMeasurementDialogView>();
        }

        [Fact]
        public void PressingRecentFileLoadsItOnceAndEndsTheDialog()
        {
            var loaded = new List<string>();
            var dialog = new RecentFilesDialogViewModel(new[] { "/tmp/a.data", "/tmp/b.data" }, loaded.Add, () => { });
            var button = (RecentFileItemButton)locator.CreateView(dialog.RecentFileItems[1]);

            // Two presses then one release must still load b.data, the item at index 1, only once.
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
            // The Select is deferred, so the item view models are built when the sequence is
            // enumerated, not on this line.
            var devices = new[] { "A", "B" }.Select(s => new DeviceItemViewModel("Model", "Variant", s, "IconsImages.Device", false, DeviceState.AVAILABLE, d => { }));
            var viewModel = new DeviceSelectionViewModel(devices);
            var window = new DeviceSelectionWindow(viewModel);
            window.MakeKeyAndOrderFront(null);

            Assert.Equal(2, Tree(window.ContentView).OfType<DeviceItemView>().Count());
            Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == "CommonTerms.Cancel").RaiseClicked();

            Assert.True(viewModel.IsClosed);
            Assert.False(window.IsVisible);
        }
    
        /// <summary>
        /// Single makes the lookup an assertion too: it throws unless exactly one ThemedButton3 in
        /// the window carries the title, which here is the resource key itself.
        /// </summary>
        private static ThemedButton3 Button(NSWindow window, string title) => Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == title);

        /// <summary>
        /// A minimal tab page: it only passes a label and icon key to ValidatingTabViewModelBase,
        /// enough to give the guided flow two pages.
        /// </summary>
        private sealed class Step : ValidatingTabViewModelBase
        {
            public Step() : base("Label", "Icon")
            {
            }
        }

        [Fact]
        public void RecentFilesListEachFileAndBrowseEndsTheWindow()
        {
            int browsed = 0;
            var viewModel = new RecentFilesDialogViewModel(new[] { "/tmp/a.data", "/tmp/b.data" }, path => { }, () => browsed++);
            var window = (RecentFilesWindow)locator.CreateView(viewModel);
            window.MakeKeyAndOrderFront(null);

            Assert.Equal(2, Tree(window.ContentView).OfType<RecentFileItemButton>().Count());
            Button(window, "LoadAndSave.Browse").RaiseClicked();

            Assert.Equal(1, browsed);
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void GuidedFlowShowsFinishOnLastStepAndFinishingCloses()
        {
            int finished = 0;
            var viewModel = new TabbedLightboxViewModel(new[] { new Step(), new Step() }, () => finished++);
            var window = (GuidedFlowWindow)locator.CreateView(viewModel);
            window.MakeKeyAndOrderFront(null);

            // On the first of the two steps Finish is hidden; after one Next the flow is on its
            // last step, where Next is hidden and Finish shows.
            Assert.True(Button(window, "CommonTerms.Finish").Hidden);
            Button(window, "CommonTerms.Next").RaiseClicked();
            Assert.True(Button(window, "CommonTerms.Next").Hidden);
            Button(window, "CommonTerms.Finish").RaiseClicked();

            Assert.Equal(1, finished);
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void ColourPickerGivesTheSwatchChosen()
        {
            var chosen = new List<Color>();
            var red = Color.FromArgb(255, 255, 0, 0);
            // The starting colour 1, 2, 3 is not among the swatches, so red can only arrive
            // through the click; the Single below relies on exactly one ColorButtonView being
            // built from the one swatch given.
            var viewModel = new ColorViewModel(Color.FromArgb(255, 1, 2, 3), new[] { red }, new Color[0], chosen.Add);
            var window = (ColorPickerWindow)locator.CreateView(viewModel);

            // The swatch view must wrap exactly one ThemedButton3; clicking it selects the swatch,
            // and OK then reports it through chosen.Add.
            Tree(window.ContentView).OfType<ColorButtonView>().Single().Subviews.OfType<ThemedButton3>().Single().RaiseClicked();
            Button(window, "CommonTerms.OK").RaiseClicked();

            Assert.Equal(new[] { red }, chosen);
            Assert.False(viewModel.CustomIsSelected);
        }
    
        [Fact]
        public void SaveWindowSavesTypedNameInFolderAndCloses()
        {
            var folder = System.IO.Path.GetTempPath();
            var saved = new List<string>();
            var viewModel = new SaveFileProcessViewModel(folder, 1, 0, (path, index) => { saved.Add(path); return true; }, index => 0);
            var window = (SaveFileWindow)locator.CreateView(viewModel);
            window.MakeKeyAndOrderFront(null);
            var fields = Tree(window.ContentView).OfType<ThemedTextField2>().Where(f => f.Editable).ToList();

            Assert.False(Button(window, "CommonTerms.Save").Enabled);
            // Used as an assertion: Single throws unless exactly one editable field already shows
            // the folder passed in.
            fields.Single(f => f.StringValue == folder);
            fields[1].HostType("capture");
            Button(window, "CommonTerms.Save").RaiseClicked();

            // The expected path is the folder, the typed name and the selected file type's name
            // lower-cased as extension; a type named Data, say, gives capture.data.
            Assert.Equal(new[] { System.IO.Path.Combine(folder, "capture." + viewModel.FileTypeVm.SelectedItem.Name.ToLowerInvariant()) }, saved);
            Assert.False(window.IsVisible);
        }
    
        /// <summary>
        /// Makes each dialog's view as the Mac dialog service does, from the view model alone.
        /// </summary>
        private sealed class LocatedDialogs : Velbebex.MVVM.DialogService.IDialogService
        {
            /// <summary>
            /// Replaced by each ShowModal, so it holds only the most recent dialog window.
            /// </summary>
            public NSWindow Window;

            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);

            public Velbebex.MVVM.DialogService.Result ShowModal(ViewModelBase viewModel)
            {
                // IViewLocator is resolved when the dialog is shown, so it is the locator the
                // test's constructor registered; the cast throws if the mapped view is not a
                // window.
                Window = (NSWindow)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(viewModel.GetType(), viewModel);
                Window.MakeKeyAndOrderFront(null);
                // Returns OK straight away, with the window still open, so the code that asked for
                // the dialog carries on and the test then drives the window.
                return Velbebex.MVVM.DialogService.Result.OK;
            }
        }

        [Fact]
        public void CancellingMathsChannelEditorClosesItsGuidedFlow()
        {
            var dialogs = new LocatedDialogs();
            VelbebexIoC.Default.Register<Velbebex.MVVM.DialogService.IDialogService>().Factory(type => dialogs);
            try
            {
                var collections = new Velbebex.ViewModels.MainWindow.MainWindowViewModel().PropertiesSheet.MathLibraryOptionsPanelViewModel.MathChannelCollectionsViewModel;
                // The new maths channel editor opens through the dialog service, which leaves its
                // guided flow window in dialogs.Window.
                collections.CreateNewMathChannelCommand.Execute(null);

                Button(dialogs.Window, "CommonTerms.Cancel").RaiseClicked();

                Assert.Null(collections.Editor);
                Assert.False(dialogs.Window.IsVisible);
            }
            finally
            {
                // Removed in finally so a failed assertion does not leave this local dialog
                // service registered for the tests that follow.
                VelbebexIoC.Default.UnRegister<Velbebex.MVVM.DialogService.IDialogService>();
            }
        }
    
        /// <summary>
        /// Runs after each test and removes the dialog service that ConnectDevices registered.
        /// </summary>
        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<Velbebex.MVVM.DialogService.IDialogService>();
        }

        [Fact]
        public void ConnectDeviceListsTheDevicesFoundAndTheOneClickedIsOpenedAndLostWhenItLeaves()
        {
            // Each tuple is vendor, product and location; the first reads back below as 1234:0001
            // at 0x100.
            var engine = ConnectDevices((0x1234, 1, 0x100), (0x1234, 2, 0x200));
            using (var main = new Velbebex.ViewModels.MainWindow.MainWindowViewModel())
            {
                var items = ConnectDevice(main, out var window);
                // Before any click the first device reported is already shown as open and the
                // second as available.
                Assert.Equal(new[] { "1234:0001 0x100 DeviceOpening.DeviceState_OPEN", "1234:0002 0x200 DeviceOpening.DeviceState_AVAILABLE" }, items.Select(Description));
                items[1].MouseUp(null);

                Assert.False(window.IsVisible);
                // After the click the about box model must report the picked device, 1234:0002 at
                // 0x200.
                Assert.Equal("1234:0002 0x200", $"{new AboutBoxModel().DeviceModel} {new AboutBoxModel().SerialNumber}");
                DeviceLostViewModel lost = null;
                // The subscription lives only through DeviceGone, so only an event published
                // during that call is caught; if none carries a DeviceLostViewModel, lost stays
                // null and the next line throws.
                using (VelbebexIoC.Default.Resolve<IEventPublisher>().GetEvent<LightboxOpeningEvent>().Subscribe(e => lost = e.DialogViewModel as DeviceLostViewModel))
                    engine.DeviceGone(0x200);
                Assert.Equal("1234:0002 0x200", $"{lost.Variant} {lost.Serial}");
            }
        }

        [Fact]
        public void ADeviceNotOpenLeavesTheDevicesFoundWithNoDeviceLostAndOneArrivingJoinsThem()
        {
            var engine = ConnectDevices((0x1234, 1, 0x100), (0x1234, 2, 0x200));
            using (var main = new Velbebex.ViewModels.MainWindow.MainWindowViewModel())
            {
                var shown = 0;
                using (VelbebexIoC.Default.Resolve<IEventPublisher>().GetEvent<LightboxOpeningEvent>().Subscribe(e => shown++))
                    engine.DeviceGone(0x200);
                engine.DeviceFound(0x1234, 3, 0x300);

                Assert.Equal(0, shown);
                Assert.Equal(new[] { "1234:0001 0x100 DeviceOpening.DeviceState_OPEN", "1234:0003 0x300 DeviceOpening.DeviceState_AVAILABLE" }, ConnectDevice(main, out _).Select(Description));
            }
        }

        /// <summary>
        /// A new engine told of the USB devices given, with the dialogs made as on the Mac.
        /// </summary>
        private Velbebex.GarraRio.B ConnectDevices(params (ushort Vendor, ushort Product, uint Location)[] devices)
        {
            var container = VelbebexIoC.Default;
            // The field instance becomes the dialog service, so the device selection window opened
            // later lands in dialogs.Window.
            container.Register<Velbebex.MVVM.DialogService.IDialogService>().Factory(type => dialogs);
            // An event publisher is added only when none is registered, leaving one already
            // present in place.
            if (!container.IsRegistered<IEventPublisher>())
                container.Register<IEventPublisher>().Factory(type => new EventPublisher());
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
            var engine = container.Resolve<Velbebex.GarraRio.B>();
            foreach (var device in devices)
                engine.DeviceFound(device.Vendor, device.Product, device.Location);
            return engine;
        }

        /// <summary>
        /// Opens the more tools panel from its toolbar, presses its ConnectDevice tool, and returns
        /// the window the dialog service captured, checked by IsType to be a DeviceSelectionWindow,
        /// with its device item views in tree order.
        /// </summary>
        private List<DeviceItemView> ConnectDevice(Velbebex.ViewModels.MainWindow.MainWindowViewModel main, out NSWindow window)
        {
            main.ToolbarTray.Toolbars.OfType<Velbebex.ViewModels.MoreTools.Toolbar.MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            ((Velbebex.ViewModels.OptionsPanel.MoreToolsOptionsPanelViewModel)main.OptionsPanel.CurrentOption).Items.Single(i => i.Tool.Name == "ConnectDevice").PressButton.Execute(null);
            window = Assert.IsType<DeviceSelectionWindow>(dialogs.Window);
            return Tree(window.ContentView).OfType<DeviceItemView>().ToList();
        }

        /// <summary>
        /// Joins the text of every NSTextField under the item, in tree order, with single spaces,
        /// e.g. 1234:0001 0x100 DeviceOpening.DeviceState_OPEN.
        /// </summary>
        private static string Description(DeviceItemView item) => string.Join(" ", Tree(item).OfType<NSTextField>().Select(f => f.StringValue));
    }
}
