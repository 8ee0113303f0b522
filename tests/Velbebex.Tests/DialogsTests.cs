/*
 * Tests dialog view models and their macOS windows, and the Open tool's path from the More Tools
 * panel through the file dialog to the loaded file. The constructor registers a Localizer, a
 * Synchronizer that runs work on ImmediateScheduler and rethrows errors, and this instance's
 * PlayedDialogs as the dialog service, then bootstraps the device controller and model types.
 * PlayedDialogs records each dialog shown and, for file dialogs, runs the dialog's command with
 * the path the test set. Dispose unregisters the dialog service and deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using AppKit;
using SerialDecodingViews;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Tests in the Host collection run one after another, since they share VelbebexIoC.Default.
    /// </summary>
    [Collection("Host")]
    public class DialogsTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("dialogs").FullName;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with its own
        /// PlayedDialogs and a null Shown.
        /// </summary>
        private readonly PlayedDialogs dialogs = new PlayedDialogs();

        public DialogsTests()
        {
            var container = VelbebexIoC.Default;
            container.Register<Localizer>().Factory(type => new Localizer());
            // Both schedulers are ImmediateScheduler, so work passed to the synchronizer runs at
            // once on the calling thread, and an error is rethrown to the caller.
            container.Register<ISynchronizer>().Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, e => throw e));
            // The factory returns this test's own PlayedDialogs, so whatever the program shows is
            // recorded where the test can read it.
            container.Register<IDialogService>().Factory(type => dialogs);
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
        }

        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<IDialogService>();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Plays a file dialog's part: the path given is the one chosen, and the dialog's
        /// command is run with it.
        /// </summary>
        private sealed class PlayedDialogs : IDialogService
        {
            /// <summary>
            /// The path a file dialog gets; the test sets it before pressing a tool.
            /// </summary>
            public string Path;
            /// <summary>
            /// The result the file dialog's command gave for the chosen path.
            /// </summary>
            public bool Done;
            /// <summary>
            /// The last view model shown; for the Open tool this is the open dialog that Browse
            /// leads to, not the recent files list.
            /// </summary>
            public ViewModelBase Shown;

            public void Show(ViewModelBase viewModel) => Shown = viewModel;

            public Result ShowModal(ViewModelBase viewModel)
            {
                Shown = viewModel;
                // The Open tool lists the recent files first; Browse leads to the open dialog.
                if (viewModel is Velbebex.ViewModels.Dialogs.File.RecentFiles.RecentFilesDialogViewModel recent)
                    recent.BrowseCommand.Execute(null);
                // FilePath is set before the command runs, and the TaskCompletionSource goes in as
                // the command's parameter; Result waits until the command sets it, so Done holds
                // the outcome.
                if (viewModel is FileDialogViewModelBase file)
                {
                    file.FilePath = Path;
                    var done = new TaskCompletionSource<bool>();
                    file.Execute.Execute(done);
                    Done = done.Task.Result;
                }
                return Result.OK;
            }
        }

        /// <summary>
        /// Presses the named tool in More Tools, as the program's options panel does.
        /// </summary>
        private static MainWindowViewModel PressTool(string name)
        {
            var main = new MainWindowViewModel();
            // The More Tools toolbar must be there exactly once; ShowPanel makes its panel the
            // options panel's CurrentOption.
            main.ToolbarTray.Toolbars.OfType<Velbebex.ViewModels.MoreTools.Toolbar.MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            var panel = (MoreToolsOptionsPanelViewModel)main.OptionsPanel.CurrentOption;
            // Single throws if no tool, or more than one, has that name.
            panel.Items.Single(i => i.Tool.Name == name).PressButton.Execute(null);
            return main;
        }

        [Fact]
        public void OpenFileToolLoadsChosenFileAndNamesIt()
        {
            var path = Path.Combine(folder, "capture.data");
            // An empty capture is saved to the path first, so opening it has a real file to load.
            Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Save(path, 1e-3, new Velbebex.GarraRio.Capture.StandInBuffer[0]);
            dialogs.Path = path;

            var main = PressTool("OpenFile");

            Assert.IsType<OpenDialogViewModel>(dialogs.Shown);
            Assert.True(dialogs.Done);
            // The title shows only the file name, without its folder.
            Assert.Equal("capture.data", main.FileNameTitle);
            Assert.Equal(path, Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.Loaded.Path);
        }

        [Fact]
        public void OpeningMissingFileFailsAndKeepsTitle()
        {
            dialogs.Path = Path.Combine(folder, "missing.data");

            var main = PressTool("OpenFile");

            // A path with no file behind it makes the command report false, and the title stays
            // empty.
            Assert.False(dialogs.Done);
            Assert.Equal(string.Empty, main.FileNameTitle);
        }

        [Fact]
        public void CancelledOpenPanelLeavesViewModelUnset()
        {
            var viewModel = new OpenDialogViewModel(path => true);
            var dialog = new MacOpenFileDialog(viewModel);

            // The test expects ShowDialog to return Cancel, and then the view model's FilePath
            // must stay null.
            Assert.Equal(DialogResults.Cancel, dialog.ShowDialog());
            Assert.Null(viewModel.FilePath);
        }

        [Fact]
        public void FilterExtensionsAreTakenFromPatternParts()
        {
            // The filter alternates labels and patterns, so only "*.txt; *.log" and "*.*" are
            // patterns. The first gives "txt" and "log", and "*.*" adds nothing.
            Assert.Equal(new[] { "txt", "log" }, MacOpenFileDialog.ParseFilterExtensions("Text|*.txt; *.log|All|*.*"));
        }

        [Fact]
        public void ConfirmationYesRunsActionOnceAndClosesDialog()
        {
            int yes = 0;
            var viewModel = new ConfirmationViewModel("Header", "Message", () => yes++);
            var dialog = new ConfirmationDialog(viewModel);

            Button(dialog, "CommonTerms.Yes").RaiseClicked();
            // Running Yes again after the button click must not run the action a second time.
            viewModel.Yes.Execute(null);

            Assert.Equal(1, yes);
            Assert.True(viewModel.HasFinished);
            Assert.Equal(Result.OK, viewModel.Answered);
            Assert.False(dialog.IsVisible);
        }

        [Fact]
        public void ClosingConfirmationWithoutAnswerCancels()
        {
            int yes = 0;
            var viewModel = new ConfirmationViewModel("Header", "Message", () => yes++);
            var dialog = new ConfirmationDialog(viewModel);

            // Closing the window with no answer gives Cancel and does not run the action.
            dialog.PerformClose(null);

            Assert.Equal(0, yes);
            Assert.Equal(Result.Cancel, viewModel.Answered);
        }

        [Fact]
        public void AcknowledgingPowerIssueFinishesMessageAndClosesWindow()
        {
            var viewModel = new PowerIssuesViewModel(Velbebex.Interfaces.DalDefinitions.Probes.ProbePowerState.Disconnected);
            var window = new PowerIssuesWindow(viewModel);
            // The window is shown first so the test can check that pressing OK hides it.
            window.MakeKeyAndOrderFront(null);

            Button(window, "CommonTerms.OK").RaiseClicked();

            Assert.True(viewModel.HasFinished);
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void AboutBoxUpdateCheckWithoutNewerVersionDisablesButton()
        {
            var viewModel = new AboutBoxViewModel(new Velbebex.GarraRio.Dialogs.AboutBoxModel());
            var window = new AboutWindow(viewModel);

            Button(window, "CommonTerms.CheckForUpdates").RaiseClicked();

            Assert.False(viewModel.CheckForUpdatesButtonEnabled);
            Assert.False(Button(window, "CommonTerms.CheckForUpdates").Enabled);
            // Shown stays null, so no dialog was shown when there is no newer version.
            Assert.Null(dialogs.Shown);
        }

        [Fact]
        public void UpdateDialogYesAcceptsAndCloses()
        {
            int accepted = 0;
            var viewModel = new UpdateDialogViewModel("1.0", "2.0", "notes", () => accepted++);
            var window = new UpdateDialogWindow(viewModel);
            window.MakeKeyAndOrderFront(null);

            Button(window, "CommonTerms.Yes").RaiseClicked();

            Assert.Equal(1, accepted);
            Assert.True(viewModel.HasFinished);
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void CancellingProgressRunsCancelOnceAndFinishes()
        {
            int cancelled = 0;
            var viewModel = new ProgressViewModel("Title", "Message", () => cancelled++);
            var window = new ProgressDialog(viewModel);
            window.MakeKeyAndOrderFront(null);

            Button(window, "CommonTerms.Cancel").RaiseClicked();
            // Closing the window after Cancel must not run the cancel action a second time.
            window.PerformClose(null);

            Assert.Equal(1, cancelled);
            Assert.True(viewModel.HasFinished);
            Assert.False(window.IsVisible);
        }

        [Fact]
        public void PrintMakesOnePageOfThePaperSizeOnceFooterIsSet()
        {
            var viewModel = new Velbebex.ViewModels.Dialogs.Printing.PrintCallerViewModel(VelbebexIoC.Default.Resolve<ISynchronizer>(), "S1", "V1");
            viewModel.PageSize = new Velbebex.Common.Types.Drawing.SizeF(842, 595);

            viewModel.SetHeader.Execute(null);
            // The header alone gives no page; only once the footer is set is a page made.
            Assert.Empty(viewModel.PrintOut);
            viewModel.SetFooter.Execute(null);

            var page = Assert.Single(viewModel.PrintOut);
            Assert.Equal(viewModel.PageSize, page.PageBounds);
            // Four bytes for each pixel of the page, so 842 by 595 gives 2,003,960 bytes.
            Assert.Equal(842 * 595 * 4, page.Graph.GetPixelData().Length);
        }

        [Fact]
        public void MeasurementSystemSelectsExactlyOne()
        {
            var viewModel = new Velbebex.ViewModels.Settings.SettingsMeasurementSystemViewModel();

            viewModel.SelectImperialCommand.Execute(null);

            Assert.True(viewModel.ImperialModeSelected);
            // Choosing imperial clears both the default and the metric choice.
            Assert.False(viewModel.DefaultModeSelected || viewModel.MetricModeSelected);
        }

        [Fact]
        public void FailedRecoveryCancelsOnceThroughDeviceLostWindow()
        {
            int cancelled = 0;
            var viewModel = new DeviceLostViewModel("Variant", "Serial", "IconsImages.Device", () => cancelled++);
            var window = new DeviceLostImpl(viewModel);

            // The stage is set to Failed before the button is pressed; the cancel action must then
            // run once.
            viewModel.RecoveryStage = Velbebex.GarraRio.Reactive.Enums.DeviceRecoveryStage.Failed;
            Button(window, "DeviceOpening.CancelRecovery").RaiseClicked();

            Assert.Equal(1, cancelled);
        }

        /// <summary>
        /// Single throws unless exactly one ThemedButton3 in the window's content has that title.
        /// </summary>
        private static ThemedButton3 Button(NSWindow window, string title)
        {
            return Tree(window.ContentView).OfType<ThemedButton3>().Single(b => b.Title == title);
        }
    }
}
