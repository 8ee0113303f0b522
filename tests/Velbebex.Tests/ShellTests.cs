/*
 * Tests for the application shell, in two styles. Most build a MainWindowViewModel in process,
 * open the More Tools panel through OpenMoreTools or PressTool, and check what a tool press does
 * to toolbars, channels, triggers, favourites and the pasteboard. The later tests start
 * SerialDecodingViews.dll as a separate dotnet process and drive its text host over redirected
 * stdin and stdout. Show reads the host's listing, Click sends a "click" command built from that
 * listing, and each of these tests ends by writing "quit" and waiting for the process to exit.
 * RegisterViewServices writes into the shared VelbebexIoC.Default container, so its registrations
 * stay in place for the tests that run after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.GarraRio.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Interfaces.Triggers;
using Velbebex.Services.Clipboard;
using Velbebex.Services.Viewports;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Shares the "Host" collection with TriggersTimebaseTests, so xUnit runs the two classes one
    /// after the other and not in parallel; both use the process-wide container and AppKit objects.
    /// </summary>
    [Collection("Host")]
    public class ShellTests
    {
        [Fact]
        public void MoreToolsButtonOpensPanelListingEveryTool()
        {
            var main = new MainWindowViewModel();
            // Single throws unless the tray holds exactly one More Tools toolbar, so this line is
            // also a check.
            var moreTools = main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single();

            moreTools.ShowPanel.Execute(null);

            // IsType both asserts the panel's type and returns it cast, so the count below can
            // read Items.
            var panel = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            // The same tool count of 27 is expected from the panel view and from the separate
            // process further down.
            Assert.Equal(27, panel.Items.Count);
            // Closing must clear CurrentOption entirely, not leave the More Tools panel behind it.
            main.OptionsPanel.Close.Execute(null);
            Assert.Null(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void StarredToolJoinsFavouritesInToolOrder()
        {
            var main = new MainWindowViewModel();
            var panel = (MoreToolsOptionsPanelViewModel)OpenMoreTools(main);
            var favourites = main.ToolbarTray.Toolbars.OfType<FavouritesToolbarTrayViewModel>().Single().FilteredFavouritesList;

            // Item 5 is starred before item 2, so the order asserted below comes from the tool
            // list and not from the order of the presses.
            panel.Items[5].PressFavourite.Execute(null);
            panel.Items[2].PressFavourite.Execute(null);

            Assert.Equal(new[] { panel.Items[2].Tool, panel.Items[5].Tool }, favourites.Select(f => f.Tool));
            Assert.True(panel.Items[2].IsFavourite);
            // The properties sheet's tools panel must show the same two favourites as the toolbar
            // tray.
            Assert.Equal(2, main.PropertiesSheet.ToolsPanelViewModel.FilteredFavouritesList.Count);

            // Pressing the star of an item that is already a favourite removes it; Assert.Single
            // then requires exactly the item 5 tool to remain.
            panel.Items[2].PressFavourite.Execute(null);
            Assert.Equal(panel.Items[5].Tool, Assert.Single(favourites).Tool);
        }

        [Fact]
        public void SettingsToolOpensSettingsPanel()
        {
            var main = new MainWindowViewModel();
            var panel = (MoreToolsOptionsPanelViewModel)OpenMoreTools(main);

            // Single requires exactly one tool named "Settings".
            panel.Items.Single(i => i.Tool.Name == "Settings").PressButton.Execute(null);

            Assert.IsType<SettingsOptionPanelViewModel>(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void FullscreenModeToolTakesTheMainWindowIntoFullScreenAndExitLeavesIt()
        {
            var window = new NSWindow();
            // The window is set as the locator's MainView before any tool is pressed.
            RegisterViewServices().MainView = window;
            VelbebexIoC.Default.Register<IFullscreenModeService, FullscreenModeService>();
            var titleHidden = false;
            // The flag records that the window actually went through the enter-full-screen
            // notification, not only that its style mask changed.
            window.WillEnterFullScreen += (s, e) => titleHidden = true;

            PressTool(new MainWindowViewModel(), "FullscreenMode");
            // The style mask is read before the exits, while the window should still be full
            // screen.
            var entered = window.StyleMask.HasFlag(NSWindowStyle.FullScreenWindow);
            VelbebexIoC.Default.Resolve<IFullscreenModeService>().ExitFullscreen();
            // ExitFullscreen is called a second time on a window that has already left full
            // screen, and the final assert requires the window to still end up out of full screen.
            VelbebexIoC.Default.Resolve<IFullscreenModeService>().ExitFullscreen();

            Assert.True(entered && titleHidden);
            Assert.False(window.StyleMask.HasFlag(NSWindowStyle.FullScreenWindow));
        }

        [Fact]
        public void ResetConfigurationToolPutsChannelsTimebaseAndTriggerBackAsTheProgramStarts()
        {
            var main = new MainWindowViewModel();
            var group = main.PropertiesSheet.ChannelList[0].ChannelGroupViewModel;
            var timebase = main.ToolbarTray.Toolbars.OfType<TimebaseToolbarViewModel>().Single();
            var trigger = main.ToolbarTray.Toolbars.OfType<TriggerOptionsToolbarViewModel>().Single();
            // The starting range maximum, timebase and threshold are captured as a single tuple so
            // that one equality check covers all three after the reset.
            var start = (group.CurrentRange.Max.Value, timebase.Current.Value, trigger.Threshold1.Value);
            // Each of the three is moved one step away from its starting value before the reset.
            group.Previous.Execute(null);
            timebase.Next.Execute(null);
            trigger.NextThreshold.Execute(null);
            var told = new List<string>();
            // Subscribing only after the changes means that told collects just the notifications
            // raised by the reset.
            group.WhenPropertyChanged.Subscribe(told.Add);

            PressTool(main, "ResetConfiguration");

            Assert.Equal(start, (group.CurrentRange.Max.Value, timebase.Current.Value, trigger.Threshold1.Value));
            Assert.Contains(nameof(group.CurrentRange), told);
            // Previous moved down from the starting range, so once the reset returns to that
            // start, Next has nowhere further to go and is disabled.
            Assert.False(group.Next.CanExecute(null));
        }

        [Fact]
        public void ResetConfigurationToolPutsTheChannelsOwnSettingsBackAndTheirPanelShowsThem()
        {
            var main = new MainWindowViewModel();
            var group = main.PropertiesSheet.ChannelList[0].ChannelGroupViewModel;
            // The channel's own panel is opened so that its tab view models exist and can be
            // changed.
            group.ShowPanel.Execute(null);
            var panel = (ChannelOptionsPanelViewModel)main.OptionsPanel.CurrentOption;
            var coupling = panel.VerticalTabViewModel.CouplingOptionViewModel;
            var probes = panel.ProbesTabViewModel.ProbeOptionViewModel;
            var lowPass = panel.DspTabViewModel.LowPassFilterOptionViewModel;
            var axis = panel.DisplayTabViewModel.AxisScaleDisplayTabViewModel;
            // Coupling, probe, offset, low-pass threshold and axis scale are captured before any
            // change.
            var start = (coupling.Coupling, group.ProbeName, group.AnalogOffset.Value, lowPass.Threshold.Value, axis.Scale.Value);
            // The coupling is set directly as the string "Choice0".
            coupling.Coupling = "Choice0";
            probes.SelectedProbe = probes.Library.Probes[1];
            panel.VerticalTabViewModel.AnalogOffsetOptionViewModel.Increase.Execute(null);
            // The filter is switched on before its threshold is decreased.
            lowPass.On.Execute(null);
            lowPass.Decrease.Execute(null);
            axis.ScaleNext.Execute(null);
            var told = new List<string>();
            // Collects only the coupling notifications raised by the reset.
            coupling.WhenPropertyChanged.Subscribe(told.Add);

            PressTool(main, "ResetConfiguration");

            Assert.Equal(start, (coupling.Coupling, group.ProbeName, group.AnalogOffset.Value, lowPass.Threshold.Value, axis.Scale.Value));
            Assert.Contains(nameof(coupling.Coupling), told);
        }

        [Fact]
        public void AutoSetupToolFitsRangesTimebaseAndTriggerToTheCapturedSignals()
        {
            var main = new MainWindowViewModel();
            var capture = main.ToolbarTray.Toolbars.OfType<CapturePlaybackToolbarViewModel>().Single();
            var timebase = main.ToolbarTray.Toolbars.OfType<TimebaseToolbarViewModel>().Single();
            var trigger = main.ToolbarTray.Toolbars.OfType<TriggerOptionsToolbarViewModel>().Single();
            var groups = main.PropertiesSheet.ChannelList.Select(c => c.ChannelGroupViewModel).ToList();
            // Toggling twice starts a capture and then stops it, leaving a captured buffer for
            // auto setup to work on.
            capture.Toggle.Execute(null);
            capture.Toggle.Execute(null);
            // The timebase in force at capture time is noted and then moved away, so the assert
            // can show that auto setup brings it back.
            var captured = timebase.Current.Value;
            timebase.Next.Execute(null);
            // The first channel is disabled before auto setup runs.
            groups[0].Channel.IsEnabled = false;

            PressTool(main, "AutoSetup");

            // The expected range maxima are listed in channel order.
            Assert.Equal(new[] { 20, 0.5, 0.01, 0.01 }, groups.Select(g => g.CurrentRange.Max.Value));
            Assert.Equal(captured, timebase.Current.Value);
            // With the first channel disabled, the trigger is expected on source "B" in Auto mode.
            Assert.Equal((TriggerMode.Auto, "B"), (trigger.Mode, trigger.Source));
            Assert.InRange(trigger.Threshold1.Value, -0.01, 0.01);
        }

        [Fact]
        public void CopyAsTextToolCopiesTheBufferShownASampleALine()
        {
            // Registers the clipboard service that the tool writes through.
            VelbebexIoC.Default.Register<IClipboardService, ClipboardService>();
            var main = new MainWindowViewModel();
            var capture = main.ToolbarTray.Toolbars.OfType<CapturePlaybackToolbarViewModel>().Single();
            // Starts and then stops a capture so that a buffer is shown for the tool to copy.
            capture.Toggle.Execute(null);
            capture.Toggle.Execute(null);

            PressTool(main, "CopyAsText");

            var lines = NSPasteboard.GeneralPasteboard.GetStringForType(NSPasteboard.NSPasteboardTypeString).Split('\n');
            // The second line is split on tabs and parsed with the invariant culture, so the
            // decimal points are read the same way whatever the machine's locale.
            var second = lines[1].Split('\t').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            // At 1 ms a division, A's sine has twice B's peak, and C and D have nothing connected.
            Assert.Equal(256, lines.Length);
            // Ten divisions of 1 ms over 256 samples gives 1e-3 × 10 / 256 ≈ 3.906e-5 s, which is
            // the time of the second sample, checked to 9 decimal places.
            Assert.Equal(1e-3 * 10 / 256, second[0], 9);
            // Column 1 is expected to equal twice column 2, to 5 decimal places.
            Assert.Equal(2 * second[2], second[1], 5);
            Assert.Equal(new[] { 0.0, 0.0 }, second.Skip(3));
        }

        [Fact]
        public void ShutDownDisposesMainWindowViewModelOnce()
        {
            // Initialise has to run before ShutDown has anything to shut down.
            Velbebex.ViewModels.Bootstrap.Initialise();
            var main = new MainWindowViewModel();

            Velbebex.ViewModels.Bootstrap.ShutDown();
            // A second ShutDown must not throw, and the view model stays disposed after it.
            Velbebex.ViewModels.Bootstrap.ShutDown();

            Assert.True(main.IsDisposed);
            // Disposing the main window view model must also dispose its toolbar tray.
            Assert.True(main.ToolbarTray.IsDisposed);
        }

        [Fact]
        public void MoreToolsPanelViewListsEveryToolAndItsButtonRunsTheTool()
        {
            var locator = RegisterViewServices();
            // The tool item registrations of Bootstrapper.RegisterViewModels: XToolViewModel shows as XToolItem.
            foreach (var viewModelType in typeof(AboutToolViewModel).Assembly.GetTypes().Where(t => t.Namespace == typeof(AboutToolViewModel).Namespace))
            {
                // The view name is derived from the view model name; for example
                // AboutToolViewModel becomes "SerialDecodingViews.AboutToolItem".
                var viewType = typeof(AboutToolItem).Assembly.GetType("SerialDecodingViews." + viewModelType.Name.Replace("ToolViewModel", "ToolItem"));
                // Register has type parameters and no arguments, so it is closed over the two
                // types through reflection.
                typeof(IViewLocator).GetMethod("Register").MakeGenericMethod(viewModelType, viewType).Invoke(locator, null);
            }
            var main = new MainWindowViewModel();

            var view = new MoreToolsOptionsPanelView((MoreToolsOptionsPanelViewModel)OpenMoreTools(main));
            var items = Descendants<MoreToolsItemView>(view).ToList();
            // Item 23's info button is the ThemedButton3 inside an InfoButtonView; the assert
            // below expects this click to open the Settings panel.
            Descendants<ThemedButton3>(items[23]).Single(b => b.Superview is InfoButtonView).RaiseClicked();

            Assert.Equal(27, items.Count);
            Assert.IsType<SettingsOptionPanelViewModel>(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void ToolbarTrayShowsToolbarsAndAStarredToolJoinsTheFavourites()
        {
            var locator = RegisterViewServices();
            locator.Register<CapturePlaybackToolbarViewModel, CapturePlaybackToolbarView>();
            locator.Register<TimebaseToolbarViewModel, TimebaseToolbar>();
            locator.Register<TriggerOptionsToolbarViewModel, TriggerOptionsToolbar>();
            locator.Register<WaveformBufferToolbarViewModel, WaveformBufferToolbarView>();
            locator.Register<FavouritesToolbarTrayViewModel, FavouritesToolbarTrayView>();
            locator.Register<MoreToolsToolbarViewModel, MoreToolsToolbarView>();
            locator.Register<NotificationLogoToolbarViewModel, NotificationLogoToolbarView>();
            locator.Register<SettingsToolbarViewModel, SettingsToolbarView>();
            var main = new MainWindowViewModel();

            // The tray view is built before the star is pressed, so the favourites view must pick
            // up the change after it was built.
            var tray = new ToolbarTrayView(main.ToolbarTray);
            var panel = (MoreToolsOptionsPanelViewModel)OpenMoreTools(main);
            panel.Items.Single(i => i.Tool.Name == "Settings").PressFavourite.Execute(null);

            Assert.Single(Descendants<MoreToolsToolbarView>(tray));
            Assert.Single(Descendants<NotificationLogoToolbarView>(tray));
            Assert.Single(Descendants<SettingsToolbarView>(Descendants<FavouritesToolbarTrayView>(tray).Single()));
        }

        /// <summary>
        /// The main window content view's children, in the order the host lists them.
        /// </summary>
        private static readonly string[] MainWindowChildren = { "ToolbarTrayView", "PropertiesSheetView", "OptionsPanelView", "DockedPanelView", "UtilityViewportGridView" };

        [Fact]
        public void ProgramStartShowsTheMainWindowWithItsChildViewsAndMoreToolsListsTheTools()
        {
            // Disposing the Process releases only the handle; each test ends the program itself by
            // writing "quit".
            using (var program = Start())
            {
                var shown = Show(program);
                Assert.Equal(MainWindowChildren, Children(shown));

                // Clicking the More Tools label changes the host's views, so the listing is read
                // again afterwards.
                Click(program, shown, "Toolbars.MoreTools.Label");
                Assert.Equal(27, Show(program).Count(l => l.EndsWith("ToolItem")));

                program.StandardInput.WriteLine("quit");
                // WaitForExit returns false if the program is still running after 30 s.
                Assert.True(program.WaitForExit(30000));
            }
        }

        [Fact]
        public void SaveDialogsFolderFinderTakesAFolderWithASpaceInItsName()
        {
            // CreateDirectory succeeds even if the folder is left over from an earlier run; the
            // space in its name is the case under test.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "saved waveforms")).FullName;
            using (var program = Start())
            {
                Click(program, Show(program), "Toolbars.MoreTools.Label");
                Click(program, Show(program), "Toolbars.SaveDialog.Label");
                Click(program, Show(program), "CommonTerms.FolderFinder");
                // The path is written on its own line as the folder finder's answer.
                program.StandardInput.WriteLine(folder);

                // The text field must show the whole path, space included, between the quotes.
                Assert.Contains(Show(program), l => l.EndsWith($"ThemedTextField2 \"{folder}\""));
                program.StandardInput.WriteLine("quit");
                Assert.True(program.WaitForExit(30000));
            }
        }

        [Fact]
        public void AfterPrintingTheMainWindowIsClearOfItsLightbox()
        {
            using (var program = Start())
            {
                Click(program, Show(program), "Toolbars.MoreTools.Label");
                Click(program, Show(program), "Toolbars.Print.Label");
                // Output is discarded until the host reports the print operation.
                while (!program.StandardOutput.ReadLine().StartsWith("NSPrintOperation"))
                {
                }
                // The one-second pause lets the host finish after the print operation line before
                // the listing is taken.
                System.Threading.Thread.Sleep(1000);

                Assert.Equal(MainWindowChildren, Children(Show(program)));
                program.StandardInput.WriteLine("quit");
                Assert.True(program.WaitForExit(30000));
            }
        }

        [Fact]
        public void CopyAsImageToolPutsTheGraphOnThePasteboardAtItsSize()
        {
            using (var program = Start())
            {
                Click(program, Show(program), "Toolbars.MoreTools.Label");
                Click(program, Show(program), "Toolbars.CopyAsImage.Label");
                // Both commands are written before any output is read, so the first line read is
                // the paste command's reply.
                program.StandardInput.WriteLine("paste");
                program.StandardInput.WriteLine("quit");

                // The text host lays nothing out, so the graph has no size.
                Assert.Equal("public.tiff: image 0 x 0 pixels", program.StandardOutput.ReadLine());
                Assert.True(program.WaitForExit(30000));
            }
        }

        [Fact]
        public void AWaveformFileGivenAtLaunchIsLoadedIntoTheBuffers()
        {
            var path = Path.GetTempFileName();
            // Writes a file holding one buffer, numbered 7, whose channel 0 has the single sample
            // 0.5.
            new Velbebex.GarraRio.Eo().Save(path, 1e-3, new[] { new StandInBuffer(7, DateTime.Now, 1e-3, new Dictionary<int, double[]> { [0] = new[] { 0.5 } }) });

            // The file path is passed as the program's launch argument.
            using (var program = Start(path))
            {
                var shown = Show(program);
                program.StandardInput.WriteLine("quit");

                // The buffer toolbar's count, two lines below its label.
                Assert.EndsWith("\"1\" (disabled)", shown[shown.FindIndex(l => l.EndsWith("\"CommonTerms.Buffer\" (disabled)")) + 2]);
                Assert.True(program.WaitForExit(30000));
            }
        }

        private static Process Start(string arguments = "")
        {
            // Runs the DLL from the test output directory; with no arguments the command line ends
            // in a trailing space.
            return Process.Start(new ProcessStartInfo("dotnet", "SerialDecodingViews.dll " + arguments)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
        }

        /// <summary>
        /// The class of each view the main window's content view lists.
        /// </summary>
        private static IEnumerable<string> Children(List<string> shown)
        {
            // Only lines indented by exactly four spaces have a digit at index 4, so deeper views
            // are skipped. For a line such as "    3. OptionsPanelView", splitting on spaces gives
            // "3." and "OptionsPanelView", and index 1 is the class name.
            return shown.Where(l => l.StartsWith("    ") && char.IsDigit(l[4])).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
        }

        /// <summary>
        /// Clicks the button the listing shows with the title given.
        /// </summary>
        private static void Click(Process program, List<string> shown, string title)
        {
            // The number before the first dot of the matching line is sent as the click target;
            // for "  12. ThemedButton3 "Toolbars.Print.Label"" the host gets "click 12". First
            // throws if no button has that title.
            program.StandardInput.WriteLine("click " + shown.First(l => l.Contains("ThemedButton3 \"" + title + "\"")).Trim().Split('.')[0]);
        }

        /// <summary>
        /// The text host's listing, down to the main menu's Quit item.
        /// </summary>
        private static List<string> Show(Process program)
        {
            program.StandardInput.WriteLine("show");
            var lines = new List<string>();
            string line;
            // Reading stops at the Quit item's line, which is not added, or at the end of output.
            while ((line = program.StandardOutput.ReadLine()) != null && !line.Contains("\"Toolbars.QuitLabel\""))
                lines.Add(line);
            return lines;
        }

        private static ViewLocator RegisterViewServices()
        {
            var container = VelbebexIoC.Default;
            // With ImmediateScheduler for both schedulers, synchronised work runs inline, so each
            // assert already sees its result.
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, null));
            container.Register<Localizer>().Factory(type => new Localizer());
            // The icon providers of Bootstrapper.RegisterServices.
            container.Register<ThemedCGImageIconProvider>();
            // The remaining icon providers are registered by their concrete types.
            container.Register<UpDownIconProvider>();
            container.Register<ContextHelpIconProvider>();
            container.Register<OptionsPanelTabIconProvider>();
            container.Register<TitleBarIconProvider>();
            var locator = new ViewLocator();
            // Every resolve of IViewLocator returns this same locator, so registrations made on
            // the returned value reach views built later.
            container.Register<IViewLocator>().Factory(type => locator);
            return locator;
        }

        private static void PressTool(MainWindowViewModel main, string name)
        {
            ((MoreToolsOptionsPanelViewModel)OpenMoreTools(main)).Items.Single(i => i.Tool.Name == name).PressButton.Execute(null);
        }

        private static object OpenMoreTools(MainWindowViewModel main)
        {
            // The panel comes back as object, and callers cast it to the type they expect.
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            return main.OptionsPanel.CurrentOption;
        }
    }
}
