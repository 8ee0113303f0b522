/*
 * Drives the Open and Save tools of MainWindowViewModel through the more tools panel and checks
 * the files written to, and read back from, a temporary folder. Each test gets that folder fresh,
 * and Dispose deletes it. Dialogs answers the dialog service: a file or folder dialog receives
 * Path and runs at once, while any other view model becomes a window through the locator and is
 * appended to Windows for the test to press. Capture fills the buffers by toggling capture, and
 * SaveAs and Open wrap the tool presses and window steps that the save and load tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using SerialDecodingViews;
using Velbebex.GarraRio.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.Toolbars;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// The Open and Save tools: the recent files with Browse to the open dialog, and the save
    /// window with its folder dialog and test and measurement panel, saving the waveforms captured
    /// that Open brings back.
    /// </summary>
    [Collection("Host")]
    public class FilesTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder under the temp path for each
        /// test instance.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("files").FullName;
        private readonly ViewLocator locator = new ViewLocator();
        private readonly Dialogs dialogs = new Dialogs();

        public FilesTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            // Inline schedulers make each command's work finish before the next line, and rethrow
            // errors into the test.
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, e => throw e));
            container.Register<IViewLocator>().Factory(type => locator);
            container.Register<IDialogService>().Factory(type => dialogs);
            Velbebex.Interop.Common.Bootstrap.RegisterDrawing();
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
            // The views of the file dialogs, as Bootstrapper.RegisterViewModels maps them.
            locator.Register<RecentFilesDialogViewModel, RecentFilesWindow>();
            locator.Register<RecentFileItemViewModel, RecentFileItemButton>();
            locator.Register<SaveFileProcessViewModel, SaveFileWindow>();
            locator.Register<FileTypeAutoCompleteListBoxViewModel, FileTypeAutoCompleteListBox>();
            locator.Register<TestAndMeasurementDialogComponentViewModel, TestAndMeasurementDialogView>();
        }

        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<IDialogService>();
            // Deleted recursively, as tests write files and an out subfolder into it.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Shows windows from their view models, as the Mac dialog service does; a file or folder
        /// dialog takes the path given, as its panel would.
        /// </summary>
        private sealed class Dialogs : IDialogService
        {
            /// <summary>
            /// The answer for the next file or folder dialog; it must be set before the press that
            /// opens that dialog.
            /// </summary>
            public string Path;
            /// <summary>
            /// Every window shown, in order; tests pick theirs by position or with Last.
            /// </summary>
            public List<NSWindow> Windows = new List<NSWindow>();
            public ViewModelBase Shown;

            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);

            public Result ShowModal(ViewModelBase viewModel)
            {
                // Passed as the command parameter and never awaited here; ShowModal returns OK
                // whatever it completes with.
                var done = new TaskCompletionSource<bool>();
                if (viewModel is FileDialogViewModelBase file)
                {
                    // Takes Path as if chosen in the panel, then runs the dialog's command at
                    // once.
                    file.FilePath = Path;
                    file.Execute.Execute(done);
                }
                else if (viewModel is FolderDialogViewModelBase chosenFolder)
                {
                    chosenFolder.FolderName = Path;
                    chosenFolder.Execute.Execute(done);
                }
                else
                {
                    Shown = viewModel;
                    // Any other view model gets its view through the registered locator; the cast
                    // throws if that view is not a window.
                    Windows.Add((NSWindow)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(viewModel.GetType(), viewModel));
                    Windows.Last().MakeKeyAndOrderFront(null);
                }
                return Result.OK;
            }
        }

        private static ThemedButton3 Button(NSWindow window, string title) => Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == title);

        /// <summary>
        /// Opens the more tools panel, then presses the tool with the given name; Single throws if
        /// no tool, or more than one, has it.
        /// </summary>
        private static void Press(MainWindowViewModel main, string tool)
        {
            main.ToolbarTray.Toolbars.OfType<Velbebex.ViewModels.MoreTools.Toolbar.MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            ((MoreToolsOptionsPanelViewModel)main.OptionsPanel.CurrentOption).Items.Single(i => i.Tool.Name == tool).PressButton.Execute(null);
        }

        /// <summary>
        /// A file as the engine saves it, with no waveform.
        /// </summary>
        private string Data(string name)
        {
            var path = Path.Combine(folder, name);
            Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Save(path, 1e-3, new StandInBuffer[0]);
            return path;
        }

        /// <summary>
        /// Runs the capture from its toolbar until it holds the buffers asked for; the engine's
        /// capture is returned.
        /// </summary>
        private static StandInCapture Capture(MainWindowViewModel main, int buffers)
        {
            // The same toggle starts and then stops the capture.
            var toggle = main.ToolbarTray.Toolbars.OfType<CapturePlaybackToolbarViewModel>().Single().Toggle;
            toggle.Execute(null);
            // Polls every 10 ms with no time limit, so the test hangs if the capture never reaches
            // the count; the buffers may end up more than asked, which is why callers read
            // Buffers.Count.
            while (main.ThumbnailViewer.TotalBufferNumber < buffers)
                Thread.Sleep(10);
            toggle.Execute(null);
            return Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Capture;
        }

        /// <summary>
        /// Saves through the save window: rangeChoice picks a SquaredOutlineCell by tree order,
        /// pressed down then up, and name goes into the second editable field. In these tests 0
        /// writes one file named name.data and 1 writes one file per buffer, name_1.data onward.
        /// </summary>
        private void SaveAs(MainWindowViewModel main, string name, int rangeChoice)
        {
            Press(main, "SaveFile");
            var window = dialogs.Windows.Last();
            var choice = Tree(window.ContentView).OfType<SquaredOutlineCell>().ElementAt(rangeChoice);
            choice.MouseDown(null);
            choice.MouseUp(null);
            Tree(window.ContentView).OfType<ThemedTextField2>().Where(f => f.Editable).ElementAt(1).HostType(name);
            Button(window, "CommonTerms.Save").RaiseClicked();
        }

        private void Open(MainWindowViewModel main, string path)
        {
            // Set first, since the file dialog reads it only when Browse shows it.
            dialogs.Path = path;
            Press(main, "OpenFile");
            Button(dialogs.Windows.Last(), "LoadAndSave.Browse").RaiseClicked();
        }

        [Fact]
        public void OpenToolListsFilesOpenedMostRecentFirstAndLoadsThePressedOne()
        {
            var main = new MainWindowViewModel();
            dialogs.Path = Data("a.data");
            Press(main, "OpenFile");
            Button(dialogs.Windows[0], "LoadAndSave.Browse").RaiseClicked();
            // b.data then a.data again: a.data is the most recent, and opening it twice must not
            // list it twice.
            main.SetupDialogs(Data("b.data"));
            main.SetupDialogs(dialogs.Path);

            Press(main, "OpenFile");
            var items = Tree(dialogs.Windows[1].ContentView).OfType<RecentFileItemButton>().ToList();
            // Each item shows the file name alone, not its full path.
            Assert.Equal(new[] { "a.data", "b.data" }, items.Select(i => Tree(i).OfType<NSTextView>().Single().Value));
            items[1].MouseDown(null);
            items[1].MouseUp(null);

            Assert.False(dialogs.Windows[1].IsVisible);
            // Pressing b.data closes the recent files window and makes it the open file.
            Assert.Equal("b.data", main.FileNameTitle);
        }

        [Fact]
        public void SaveToolSavesInTheFolderChosenWithTheTestAndMeasurementPanel()
        {
            var main = new MainWindowViewModel();
            main.SetupDialogs(Data("opened.data"));
            Press(main, "SaveFile");
            var window = Assert.IsType<SaveFileWindow>(dialogs.Windows.Single());
            var fields = Tree(window.ContentView).OfType<ThemedTextField2>().Where(f => f.Editable).ToList();
            // The folder field starts at the folder of the file opened last.
            Assert.Equal(folder, fields[0].StringValue);
            Assert.Single(Tree(window.ContentView).OfType<TestAndMeasurementDialogView>());

            // Set before FolderFinder so the folder dialog returns the new out subfolder.
            dialogs.Path = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            Button(window, "CommonTerms.FolderFinder").RaiseClicked();
            fields[1].HostType("capture");
            Button(window, "CommonTerms.Save").RaiseClicked();

            // Only the name is fixed; any extension matches.
            Assert.Single(Directory.GetFiles(dialogs.Path, "capture.*"));
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void SaveToolWritesEachWaveformChosenToAFileOfItsOwn()
        {
            var main = new MainWindowViewModel();
            // Uses the buffers actually held, which may be more than the two waited for.
            var count = Capture(main, 2).Buffers.Count;
            main.SetupDialogs(Data("opened.data"));

            SaveAs(main, "capture", 1);

            // With 2 buffers this expects capture_1.data and capture_2.data; both sides are
            // sorted, so the order files are listed in does not matter.
            Assert.Equal(Enumerable.Range(1, count).Select(i => "capture_" + i + ".data").OrderBy(n => n),
                Directory.GetFiles(folder, "capture*").Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void SaveWindowTellsTheBytesSavedAndItsSizeLabelFollowsTheChoice()
        {
            var main = new MainWindowViewModel();
            Capture(main, 2);
            main.SetupDialogs(Data("opened.data"));
            Press(main, "SaveFile");
            var save = (SaveFileProcessViewModel)dialogs.Shown;
            // Found by its first text and held, so the same field's later text can be checked.
            var label = Tree(dialogs.Windows.Last().ContentView).OfType<ThemedTextField2>().Single(f => f.StringValue == "CommonTerms.SaveProcess.OneFile");

            save.SelectedRange = "All";
            save.FileName = "all";
            // Read before saving so the size offered is compared with the bytes then written
            // across all_*.
            var size = save.FileSize.Value;
            save.Save.Execute(null);

            Assert.Equal("CommonTerms.SaveProcess.ManyFiles", label.StringValue);
            Assert.Equal(Directory.GetFiles(folder, "all_*").Sum(f => new FileInfo(f).Length), size);
        }

        [Fact]
        public void OpenToolPutsTheWaveformsOfASavedFileIntoTheBuffers()
        {
            var saving = new MainWindowViewModel();
            var saved = Capture(saving, 1).Buffers.Single();
            saving.SetupDialogs(Data("opened.data"));
            SaveAs(saving, "current", 0);
            // Started again, with nothing captured; the file is opened twice.
            var main = new MainWindowViewModel();

            // Opening the same file twice must still leave a single buffer, as Single below
            // asserts.
            Open(main, Path.Combine(folder, "current.data"));
            Open(main, Path.Combine(folder, "current.data"));

            var loaded = Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Capture.Buffers.Single();
            // Number, timestamp, time per division and waveforms must all come back as saved.
            Assert.Equal((saved.Number, saved.Timestamp, saved.TimePerDivision), (loaded.Number, loaded.Timestamp, loaded.TimePerDivision));
            Assert.Equal(saved.Waveforms, loaded.Waveforms);
            var toolbar = main.ToolbarTray.Toolbars.OfType<WaveformBufferToolbarViewModel>().Single();
            // The buffer toolbar shows one of one and the thumbnail carries the saved number.
            Assert.Equal((1, 1), (toolbar.CurrentIndex, toolbar.NumberElements));
            Assert.Equal(saved.Number, main.ThumbnailViewer.Buffers.Single().BufferNumber);
        }

        [Fact]
        public void SavingARangeWritesEachOfItsWaveformsAndARangeBeyondTheBuffersIsRefused()
        {
            var saved = new List<(string, int)>();
            var save = new SaveFileProcessViewModel(folder, 4, 3, (path, index) => { saved.Add((Path.GetFileName(path), index)); return true; }, index => 0)
            {
                FileName = "w", SelectedRange = "Range", Range = "3-5"
            };
            // 3-5 is read before it is replaced, and must have disabled Save.
            var beyond = save.IsSaveEnabled;
            save.Range = "2-3";
            save.Save.Execute(null);

            Assert.False(beyond);
            // One-based numbers in the range become zero-based indexes: 2-3 writes w_2.data with
            // index 1 and w_3.data with index 2.
            Assert.Equal(new[] { ("w_2.data", 1), ("w_3.data", 2) }, saved);
        }

        [Fact]
        public void OpeningAFileThatIsNotOneKeepsTheBuffersAndTheTitle()
        {
            var main = new MainWindowViewModel();
            var held = Capture(main, 1).Buffers;
            var other = Path.Combine(folder, "other.data");

            // Two texts that are not saved files; each is opened in turn through the same path.
            foreach (var text in new[] { "notes", "GarraRio stand-in waveforms\nTimebase 0.001\nWaveform 1 yesterday 0.001" })
            {
                File.WriteAllText(other, text);
                Open(main, other);
            }

            // xUnit compares the sequences element by element, so the same buffers must still be
            // held.
            Assert.Equal(held, Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Capture.Buffers);
            // The title stays empty, as no file was opened.
            Assert.Equal(string.Empty, main.FileNameTitle);
        }
    }
}
