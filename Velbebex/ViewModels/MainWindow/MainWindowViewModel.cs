/*
 * Builds the whole application view-model tree in its constructor and keeps the handlers that run
 * the tools. Shared objects are made once and handed around: the channels, timebase, capture and
 * trigger, one rulers set for the main graph and every added time graph, another for every
 * spectrum graph, and the measurement grid that reads both. Each tool yields a toolbar button, a
 * more-tools item and a tools-panel tile over one MoreTool. Its press handler resolves services or
 * the registered B at press time. Recent file paths, newest first, tie together opening, the
 * window title and the save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Channels;
using Velbebex.GarraRio.Capture;
using Velbebex.GarraRio.Dialogs;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Timebase;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.GarraRio.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Common.Types.Events;
using Velbebex.Services.Clipboard;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.OptionsPanel;
using Velbebex.Services.Viewports;
using Velbebex.Interfaces.Triggers;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.DockedPanel;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.WaveformLibrary;
using Velbebex.GarraRio.WaveformLibrary;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The main window: it creates the toolbar tray, the properties sheet, the options panel, the
    /// docked panel and the utility viewport grid, and the tools they show.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Left to the window's binding; nothing here reads it.
        /// </summary>
        private bool? maximized;
        /// <summary>
        /// Empty until a file is opened through LoadFile or SetupDialogs.
        /// </summary>
        private string fileNameTitle = string.Empty;
        private readonly MoreToolsOptionsPanelViewModel moreToolsOptionsPanel;
        private readonly MeasurementMainGridViewModel measurementGrid;
        /// <summary>
        /// Shared with the waveform buffers, connect detect, auto setup, the measurements and the
        /// save handler.
        /// </summary>
        private readonly StandInCapture capture;
        private readonly WaveformBufferModel waveformBuffers;
        /// <summary>
        /// channelLabels, channelLabelsContent and vehicleDetails are built on first use and reused
        /// afterwards, so edits persist between showings.
        /// </summary>
        private ChannelLabelsMemberHeaderViewModel channelLabels;
        private ChannelLabelsViewportMemberViewModel channelLabelsContent;
        private VehicleDetailsPropertiesViewModel vehicleDetails;
        /// <summary>
        /// Full paths, most recent first, with no duplicates; the save folder comes from the first.
        /// </summary>
        private readonly List<string> recentFiles = new List<string>();

        public MainWindowViewModel()
        {
            // The options panel is created and registered first; the registered factory wraps this
            // same panel.
            OptionsPanel = new OptionsPanelViewModel();
            VelbebexIoC.Default.Register<IOptionsPanelService>().Factory(type => new OptionsPanelService(OptionsPanel));
            // The settings panel is made once and shown by the Settings tool.
            var settingsPanel = new SettingsOptionPanelViewModel();
            var channels = StandInChannels.Create();
            DockedPanelViewModel = new DockedPanelViewModel();
            var timebase = new StandInTimebase();
            // The signal axis spans plus and minus the largest range of any channel: a largest
            // range of 20 gives -20 V to 20 V.
            var signalLimit = channels.Max(c => c.Ranges.Max());
            var signalRange = new Range<EngineeringNumber>(new EngineeringNumber(-signalLimit, EngineeringUnit.Volts), new EngineeringNumber(signalLimit, EngineeringUnit.Volts));
            // The main graph's time axis runs from 0 to the longest time per division times the
            // division count, so a ruler can be placed anywhere within the slowest timebase.
            Graph = new GraphViewModel(new RulersMeasurementViewModel(
                new Range<EngineeringNumber>(new EngineeringNumber(0, EngineeringUnit.Seconds), new EngineeringNumber(timebase.TimesPerDivision.Max() * StandInTimebase.Divisions, EngineeringUnit.Seconds)),
                signalRange));
            // The spectrum views share rulers of their own, whose first pair is in frequency.
            var spectrumRulers = new RulersMeasurementViewModel(
                new Range<EngineeringNumber>(new EngineeringNumber(0, EngineeringUnit.Empty), new EngineeringNumber(timebase.MaxSampleRate / 2, EngineeringUnit.Empty)), signalRange);
            // The spectrum rulers belong to no single graph, so they are disposed with this
            // object; the main graph's rulers are disposed in Dispose.
            ShouldDispose(spectrumRulers);
            // One grid measures against both ruler sets.
            measurementGrid = new MeasurementMainGridViewModel(Graph.RulersMeasurementViewModel, spectrumRulers);
            var measurementsPanel = new MeasurementsOptionsPanelViewModel(channels, measurementGrid);
            var measurementDockedPanel = new MeasurementDockedPanelViewModel(measurementGrid);
            // The docked panel shows the measurement grid while there is at least one measurement,
            // and is emptied when the last one is removed.
            measurementGrid.Measurements.CollectionChanged += (s, e) =>
                DockedPanelViewModel.CurrentOption = measurementGrid.Measurements.Count > 0 ? measurementDockedPanel : null;
            var rulersPanel = new RulersOptionsPanelViewModel(Graph.RulersMeasurementViewModel);
            // Graphs added later share a rulers set: time graphs use the main graph's set and
            // spectrum graphs use the spectrum set. A ruler moved in one graph therefore moves in
            // every graph of its kind.
            var mainViewportGrid = new MainViewportGridViewModel(Graph, () => new GraphViewModel(Graph.RulersMeasurementViewModel), () => new GraphViewModel(spectrumRulers));
            UtilityViewportGridViewModel = new UtilityViewportGridViewModel(mainViewportGrid);
            var viewportsPanel = new ViewportsOptionsPanelViewModel(mainViewportGrid, channels.Select(c => c.Name).ToArray(),
                new string[0], new string[0]);
            // The notes member is made once here, so Notes shows the same notes each time.
            var notes = new NotesMemberHeaderViewModel("Viewports.Notes", new NotesMemberBodyViewModel(new NotesViewModel()));
            // The instruments and waveform library panels are made once and shown on each press.
            var instruments = new InstrumentsOptionsPanelViewModel(new Velbebex.GarraRio.StandInInstruments());
            var waveformLibrary = new AuthenticationControlViewModel(new StandInWaveformLibrary());
            // Connect detect, made when first shown, follows the capture and the channels' switches.
            ConnectDetectMemberHeaderViewModel connectDetect = null;

            // This trigger model is shared by auto setup, reset and the trigger toolbar.
            var trigger = new TriggerModel(new StandInTrigger());
            // A tool whose press action is null opens what a later part brings in.
            var tools = new[]
            {
                Tool("About", ShowAboutBox, t => new AboutToolbarViewModel(t), t => new AboutToolViewModel(t), t => new AboutToolsPanelViewModel(t)),
                Tool("AutoSetup", () => AutoSetup(trigger), t => new AutoSetupToolbarViewModel(t), t => new AutoSetupToolViewModel(t), t => new AutoSetupToolsPanelViewModel(t)),
                Tool("ChannelLabels", ShowChannelLabels, t => new ChannelLabelsToolbarViewModel(t), t => new ChannelLabelsToolViewModel(t), t => new ChannelLabelsToolsPanelViewModel(t)),
                Tool("ConnectDetect", () => UtilityViewportGridViewModel.Show(connectDetect = connectDetect ?? new ConnectDetectMemberHeaderViewModel("Viewports.ConnectDetect",
                    new ConnectDetectMemberBodyViewModel(new ConnectDetectViewModel(capture, PropertiesSheet.ChannelList.Select(c => c.ChannelGroupViewModel))))), t => new ConnectDetectToolbarViewModel(t), t => new ConnectDetectToolViewModel(t), t => new ConnectDetectToolsPanelViewModel(t)),
                Tool("ConnectDevice", ConnectDevice, t => new ConnectDeviceToolbarViewModel(t), t => new ConnectDeviceToolViewModel(t), t => new ConnectDeviceToolsPanelViewModel(t)),
                Tool("CopyAsImage", () => VelbebexIoC.Default.Resolve<IClipboardService>().CopyGraphImage(), t => new CopyAsImageToolbarViewModel(t), t => new CopyAsImageToolViewModel(t), t => new CopyAsImageToolsPanelViewModel(t)),
                Tool("CopyAsText", CopyAsText, t => new CopyAsTextToolbarViewModel(t), t => new CopyAsTextToolViewModel(t), t => new CopyAsTextToolsPanelViewModel(t)),
                Tool("FullscreenMode", () => VelbebexIoC.Default.Resolve<IFullscreenModeService>().ToggleFullscreen(), t => new FullscreenModeToolbarViewModel(t), t => new FullscreenModeToolViewModel(t), t => new FullscreenModeToolsPanelViewModel(t)),
                Tool("GuidedTests", null, t => new GuidedTestsToolbarViewModel(t), t => new GuidedTestsToolViewModel(t), t => new GuidedTestsToolsPanelViewModel(t)),
                Tool("Help", null, t => new HelpToolbarViewModel(t), t => new HelpToolViewModel(t), t => new HelpToolsPanelViewModel(t)),
                Tool("Instruments", () => OptionsPanel.Show(instruments), t => new InstrumentsToolbarViewModel(t), t => new InstrumentsToolViewModel(t), t => new InstrumentsToolsPanelViewModel(t)),
                Tool("Masks", null, t => new MasksToolbarViewModel(t), t => new MasksToolViewModel(t), t => new MasksToolsPanelViewModel(t)),
                Tool("MathChannels", () => OptionsPanel.Show(PropertiesSheet.MathLibraryOptionsPanelViewModel), t => new MathChannelsToolbarViewModel(t), t => new MathChannelsToolViewModel(t), t => new MathChannelsToolsPanelViewModel(t)),
                Tool("Measurements", () => OptionsPanel.Show(measurementsPanel), t => new MeasurementsToolbarViewModel(t), t => new MeasurementsToolViewModel(t), t => new MeasurementsToolsPanelViewModel(t)),
                Tool("Notes", () => UtilityViewportGridViewModel.Show(notes), t => new NotesToolbarViewModel(t), t => new NotesToolViewModel(t), t => new NotesToolsPanelViewModel(t)),
                Tool("OpenFile", OpenFile, t => new OpenDialogToolbarViewModel(t), t => new OpenFileToolViewModel(t), t => new OpenFileToolsPanelViewModel(t)),
                Tool("Print", Print, t => new PrintToolbarViewModel(t), t => new PrintToolViewModel(t), t => new PrintToolsPanelViewModel(t)),
                Tool("ReferenceWaveforms", () => OptionsPanel.Show(PropertiesSheet.ReferenceWaveformOptionsPanelViewModel), t => new ReferenceWaveformToolbarViewModel(t), t => new ReferenceWaveformsToolViewModel(t), t => new ReferenceWaveformsToolsPanelViewModel(t)),
                Tool("ResetConfiguration", () => ResetConfiguration(channels, timebase, trigger), t => new ResetConfigurationToolbarViewModel(t), t => new ResetConfigurationToolViewModel(t), t => new ResetConfigurationToolsPanelViewModel(t)),
                Tool("Rulers", () => OptionsPanel.Show(rulersPanel), t => new RulersToolbarViewModel(t), t => new RulersToolViewModel(t), t => new RulersToolsPanelViewModel(t)),
                Tool("SaveFile", SaveFile, t => new SaveDialogToolbarViewModel(t), t => new SaveFileToolViewModel(t), t => new SaveFileToolsPanelViewModel(t)),
                Tool("SendFeedback", null, t => new SendFeedbackToolbarViewModel(t), t => new SendFeedbackToolViewModel(t), t => new SendFeedbackToolsPanelViewModel(t)),
                Tool("SerialDecoding", () => SerialDecoders.AddDecoder(), t => new SerialDecodingToolbarViewModel(t), t => new SerialDecodingToolViewModel(t), t => new SerialDecodingToolsPanelViewModel(t)),
                Tool("Settings", () => OptionsPanel.Show(settingsPanel), t => new SettingsToolbarViewModel(t), t => new SettingsToolViewModel(t), t => new SettingsToolsPanelViewModel(t)),
                Tool("VehicleDetails", ShowVehicleDetails, t => new VehicleDetailsToolbarViewModel(t), t => new VehicleDetailsToolViewModel(t), t => new VehicleDetailsToolsPanelViewModel(t)),
                Tool("Viewports", () => OptionsPanel.Show(viewportsPanel), t => new ViewportsToolbarViewModel(t), t => new ViewportsToolViewModel(t), t => new ViewportsToolsPanelViewModel(t)),
                Tool("WaveformLibrary", () => OptionsPanel.Show(waveformLibrary), t => new WaveformLibraryToolbarViewModel(t), t => new WaveformLibraryToolViewModel(t), t => new WaveformLibraryToolsPanelViewModel(t)),
            };

            // The more-tools panel lists each tool's item, in the order of the array.
            moreToolsOptionsPanel = new MoreToolsOptionsPanelViewModel(tools.Select(t => t.Item).ToArray());
            // Opened both from the toolbar's more-tools button and from the tools panel's
            // more-tools tile.
            Action showMoreTools = () => OptionsPanel.Show(moreToolsOptionsPanel);

            // The capture is assigned after the tools array. The handlers that read it, such as
            // connect detect and auto setup, run only when pressed, once construction is done.
            capture = new StandInCapture(channels, timebase);
            // The engine loads the files opened into the capture's buffers.
            if (VelbebexIoC.Default.IsRegistered<Velbebex.GarraRio.B>())
                VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>().bt.jp.eo.Capture = capture;
            // The buffers model wraps the capture and feeds the thumbnails, the navigator toolbar,
            // copy as text and saving.
            waveformBuffers = new WaveformBufferModel(capture);
            // The measurements are taken on each new capture.
            capture.Changed += () => measurementGrid.Measure(capture.Buffers.LastOrDefault());
            // The timebase toolbar and its options panel share this model. The binding below reads
            // the main viewport grid's ScopeIsSelected and writes it to this model, and its
            // disposable is kept until this object is disposed.
            var timebaseModel = new TimebaseModel(timebase);
            ShouldDispose(mainViewportGrid.AttachMethodUp(() => mainViewportGrid.ScopeIsSelected, scope => timebaseModel.ScopeIsSelected = scope));
            // The thumbnail size and capture time options are shared by the thumbnail viewer and
            // the navigator options panel.
            var thumbnailSize = new ThumbnailSizeViewModel();
            var captureTime = new CaptureTimeVisibilityOptionViewModel();
            ThumbnailViewer = new ThumbnailViewerViewModel(waveformBuffers, thumbnailSize, captureTime);
            var waveformBufferToolbar = new WaveformBufferToolbarViewModel(waveformBuffers, OptionsPanel,
                new WaveformNavigatorOptionsPanelViewModel(thumbnailSize, captureTime, new MaxBuffersViewModel(capture)));
            // Opening the waveform navigator's panel shows its thumbnails as a utility viewport member.
            var navigator = new ThumbnailViewerMemberHeaderViewModel("Toolbars.WaveformNavigator.Label", new ThumbnailViewerMemberBodyViewModel(ThumbnailViewer));
            // Only opening the panel shows the navigator; closing the panel calls nothing here.
            ShouldDispose(waveformBufferToolbar.AttachMethodUp(() => waveformBufferToolbar.IsPanelOpen, open => { if (open) UtilityViewportGridViewModel.Show(navigator); }));

            // The favourites toolbar gets every tool's toolbar button, and the more-tools toolbar
            // opens the panel of items.
            ToolbarTray = new ToolbarTrayViewModel(
                new CapturePlaybackToolbarViewModel(capture),
                new TimebaseToolbarViewModel(timebaseModel, OptionsPanel, new TimebaseOptionsPanelViewModel(timebaseModel)),
                new TriggerOptionsToolbarViewModel(trigger, OptionsPanel),
                waveformBufferToolbar,
                new FavouritesToolbarTrayViewModel(tools.Select(t => t.ToolbarButton).ToArray()),
                new MoreToolsToolbarViewModel(showMoreTools),
                new NotificationLogoToolbarViewModel());
            // The properties sheet's tools panel gets each tool's tile plus a more-tools tile, and
            // opens options through the shared panel.
            PropertiesSheet = new PropertiesSheetViewModel(new ToolsPanelViewModel(
                tools.Select(t => t.PanelTile).ToArray(),
                new MoreToolsToolsPanelViewModel(showMoreTools)),
                OptionsPanel);
            // One probe library is shared by every channel's options.
            var probes = new ProbeLibrary();
            foreach (var channel in channels)
                PropertiesSheet.ChannelList.Add(new ChannelOptionsViewModel(channel, probes, OptionsPanel));
            // SerialDecoders is built after PropertiesSheet because it takes the sheet's decoder
            // list.
            SerialDecoders = new SerialDecodersViewModel(new SerialDecodingEngine(), PropertiesSheet.SerialDecoderList);
            // The device-lost dialog is wired only when a B is registered.
            if (VelbebexIoC.Default.IsRegistered<Velbebex.GarraRio.B>())
                ShowDeviceLost(VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>());
            // Each decoder added shows its table below the scopes; deleting the decoder closes it.
            var tableMembers = new Dictionary<SerialDecodingTableViewModel, SerialDecodingTableMemberHeaderViewModel>();
            // Added tables are shown, and their members are remembered by table. Removed tables
            // are closed through the member made for them here, so each removed table must have
            // come through this handler first.
            SerialDecoders.Tables.CollectionChanged += (s, e) =>
            {
                foreach (SerialDecodingTableViewModel table in e.NewItems ?? new object[0])
                    UtilityViewportGridViewModel.Show(tableMembers[table] = new SerialDecodingTableMemberHeaderViewModel(table.Name, new SerialDecodingTableMemberBodyViewModel(table)));
                foreach (SerialDecodingTableViewModel table in e.OldItems ?? new object[0])
                    tableMembers[table].CloseCommand.Execute(null);
            };

            // Runs last, once every member is set.
            Bootstrap.Track(this);
        }

        public ToolbarTrayViewModel ToolbarTray { get; }

        /// <summary>
        /// The waveform navigator's thumbnails of the capture's buffers.
        /// </summary>
        public ThumbnailViewerViewModel ThumbnailViewer { get; }

        public PropertiesSheetViewModel PropertiesSheet { get; }

        public SerialDecodersViewModel SerialDecoders { get; }

        public OptionsPanelViewModel OptionsPanel { get; }

        public DockedPanelViewModel DockedPanelViewModel { get; }

        public UtilityViewportGridViewModel UtilityViewportGridViewModel { get; }

        /// <summary>
        /// The graph canvas with its rulers, shown or hidden from the rulers options, and its zoom.
        /// </summary>
        public GraphViewModel Graph { get; }

        /// <summary>
        /// Whether the window is zoomed; null until the window says.
        /// </summary>
        public bool? Maximized
        {
            get => maximized;
            set => SetProperty(ref maximized, value);
        }

        /// <summary>
        /// The name of the open file, shown in the window title.
        /// </summary>
        public string FileNameTitle
        {
            get => fileNameTitle;
            private set => SetProperty(ref fileNameTitle, value);
        }

        /// <summary>
        /// Told the path of each file opened: the window title names it, it heads the recent
        /// files and the save window starts in its folder.
        /// </summary>
        public void SetupDialogs(string path)
        {
            // Only the file name goes to the title: a path ending in run.dat shows run.dat.
            FileNameTitle = Path.GetFileName(path);
            // Removing before inserting keeps one entry per path: [a, b, c] with c opened becomes
            // [c, a, b].
            recentFiles.Remove(path);
            recentFiles.Insert(0, path);
        }

        /// <summary>
        /// The recent files: the one pressed is loaded; Browse looks for another in the open dialog.
        /// </summary>
        private void OpenFile()
        {
            var dialogs = VelbebexIoC.Default.Resolve<IDialogService>();
            // The dialog gets a copy of the list as it stands now. A recent file pressed loads
            // through LoadFile, and Browse opens the open dialog with LoadFile as its callback.
            dialogs.ShowModal(new RecentFilesDialogViewModel(recentFiles.ToArray(), path => LoadFile(path),
                () => dialogs.ShowModal(new OpenDialogViewModel(LoadFile))));
        }

        /// <summary>
        /// The engine loads the file, its waveforms into the capture's buffers; once loaded, it is
        /// named in the title.
        /// </summary>
        private bool LoadFile(string path)
        {
            // When the es call returns false, the title and recent files stay unchanged and false
            // is returned. Its out value is not used.
            if (!VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>().bt.jp.eo.es(LoadFileSettings.CreateDefault(path), out _))
                return false;
            SetupDialogs(path);
            return true;
        }

        /// <summary>
        /// The save window, in the folder of the file last opened (else the home folder), over
        /// the capture's waveforms, the one shown being the current one: the engine saves each
        /// waveform chosen, with the timebase, to its path, and tells the bytes it writes.
        /// </summary>
        private void SaveFile()
        {
            // recentFiles[0] is the newest path, so saving follows the last file opened.
            var folder = recentFiles.Count > 0 ? Path.GetDirectoryName(recentFiles[0]) : Environment.GetEnvironmentVariable("HOME");
            // The buffer list is read once, when the dialog opens; saving and sizing use it by
            // index.
            var buffers = waveformBuffers.Buffers;
            var engine = VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>().bt.jp.eo;
            // Each callback passes a one-element sequence, the buffer at the chosen index, with
            // the capture's time per division read at call time. An index outside the list gives
            // an empty sequence.
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new SaveFileProcessViewModel(folder, buffers.Count, waveformBuffers.SelectedIndex,
                (path, index) => engine.Save(path, capture.Timebase.TimePerDivision, buffers.Where((b, i) => i == index)),
                index => engine.Size(capture.Timebase.TimePerDivision, buffers.Where((b, i) => i == index))));
        }

        /// <summary>
        /// The print preview, over the main window: it prints the capture of the engine's device.
        /// </summary>
        private static void Print()
        {
            // AboutBoxModel supplies the serial number and model given to the print view.
            var device = new AboutBoxModel();
            VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(new LightboxOpeningEvent(
                new PrintCallerViewModel(VelbebexIoC.Default.Resolve<ISynchronizer>(), device.SerialNumber, device.DeviceModel)));
        }

        /// <summary>
        /// The channel labels member, one label a channel, made when first shown.
        /// </summary>
        private void ShowChannelLabels()
        {
            // Built once and reused; its body shares the labels object with the vehicle details.
            channelLabels = channelLabels ?? new ChannelLabelsMemberHeaderViewModel("Viewports.ChannelLabels", new ChannelLabelsMemberBodyViewModel(ChannelLabels()));
            UtilityViewportGridViewModel.Show(channelLabels);
        }

        /// <summary>
        /// The vehicle details over the main window, with the channels' labels; the details are
        /// kept from one showing to the next.
        /// </summary>
        private void ShowVehicleDetails()
        {
            // ChannelLabels() gives the same labels object the channel labels member uses.
            vehicleDetails = vehicleDetails ?? new VehicleDetailsPropertiesViewModel(ChannelLabels().ChannelsCollection, true, null);
            // Each showing wraps the kept details in a new VehicleDetailsViewModel.
            VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(new LightboxOpeningEvent(new VehicleDetailsViewModel(vehicleDetails)));
        }

        private ChannelLabelsViewportMemberViewModel ChannelLabels()
        {
            // Built on the first call from each channel's group view model, then returned
            // unchanged.
            return channelLabelsContent = channelLabelsContent ?? new ChannelLabelsViewportMemberViewModel(PropertiesSheet.ChannelList.Select(channel => channel.ChannelGroupViewModel));
        }

        /// <summary>
        /// The choice of a device to open among those the engine found, its own shown as open:
        /// opening another makes it the engine's device and ends the choice.
        /// </summary>
        private static void ConnectDevice()
        {
            var engine = VelbebexIoC.Default.Resolve<Velbebex.GarraRio.B>();
            // Declared before it is assigned so that each item's callback can close the dialog
            // that contains it.
            DeviceSelectionViewModel selection = null;
            // Each item passes the device model twice and its serial number, and is marked open
            // when it is the current device, else available.
            selection = new DeviceSelectionViewModel(engine.Devices.Select(device => new DeviceItemViewModel(device.Model, device.Model, device.SerialNumber, string.Empty, false,
                device == engine.Device ? VelbebexTechMacDriver.DeviceState.OPEN : VelbebexTechMacDriver.DeviceState.AVAILABLE, item =>
                {
                    // Opens the chosen device before closing the choice.
                    engine.Open(device);
                    selection.CloseCommand.Execute(null);
                })).ToArray());
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(selection);
        }

        /// <summary>
        /// While the engine recovers its lost device, the device lost dialog shows over the main
        /// window with the device and the stage reached; cancelling it gives the recovery up and
        /// closes it.
        /// </summary>
        private void ShowDeviceLost(Velbebex.GarraRio.B engine)
        {
            // Null while no device lost dialog is open.
            DeviceLostViewModel dialog = null;
            Action<DeviceRecoveryStage> onStage = stage =>
            {
                // A dialog opens only for a Lost stage while none is open, so repeated Lost stages
                // reuse the open one.
                if (dialog == null && stage == DeviceRecoveryStage.Lost)
                {
                    // The device model and serial number come from an AboutBoxModel made when the
                    // dialog opens.
                    var details = new AboutBoxModel();
                    dialog = new DeviceLostViewModel(details.DeviceModel, details.SerialNumber, string.Empty, () =>
                    {
                        // Device may be null, so recovery is cancelled only on a device that
                        // exists.
                        engine.Device?.CancelRecovery();
                        // Clearing it before closing lets a later Lost stage open a new dialog.
                        dialog = null;
                        VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(LightboxClosingEvent.CreateClosingEvent(Result.Cancel));
                    });
                    VelbebexIoC.Default.Resolve<IEventPublisher>().Publish(new LightboxOpeningEvent(dialog));
                }
                // Every stage, including the one that opened it, updates the open dialog.
                if (dialog != null)
                    dialog.RecoveryStage = stage;
            };
            engine.RecoveryStageChanged += onStage;
            // Unsubscribes when this object is disposed.
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => engine.RecoveryStageChanged -= onStage));
        }

        /// <summary>
        /// The channels, the timebase and the trigger as the program starts with them.
        /// </summary>
        private static void ResetConfiguration(IEnumerable<StandInChannel> channels, StandInTimebase timebase, TriggerModel trigger)
        {
            // Resets only the channels, the timebase and the trigger; buffers, rulers and
            // measurements are not touched here.
            foreach (var channel in channels)
                channel.Reset();
            timebase.Reset();
            trigger.Engine.Reset();
        }

        /// <summary>
        /// The engine sets its channels and timebase up for the signals it captures; the trigger
        /// goes to Auto, on the first channel set up, at its signal's middle.
        /// </summary>
        private void AutoSetup(TriggerModel trigger)
        {
            // A negative source leaves the trigger as it was. Otherwise, a return of 1 with a
            // middle of 2.5 V makes Sources[1] the source and 2.5 V the threshold.
            var source = capture.AutoSetup(out var middle);
            if (source < 0)
                return;
            trigger.Mode = TriggerMode.Auto;
            trigger.Source = trigger.Engine.Sources[source];
            trigger.Threshold1 = middle;
        }

        /// <summary>
        /// The buffer shown, as text; nothing while none is shown.
        /// </summary>
        private void CopyAsText()
        {
            var text = waveformBuffers.ShownAsText();
            // The clipboard changes only when ShownAsText returns text.
            if (text != null)
                VelbebexIoC.Default.Resolve<IClipboardService>().CopyText(text);
        }

        private static void ShowAboutBox()
        {
            VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(new AboutBoxViewModel(new AboutBoxModel()));
        }

        /// <summary>
        /// Builds one MoreTool from the name and press action, which may be null, and passes the
        /// same tool to all three factories, so the button, item and tile share it.
        /// </summary>
        private static (MoreToolsViewModelBase ToolbarButton, MoreToolsViewModelBase Item, MoreToolsViewModelBase PanelTile) Tool(
            string name, Action press,
            Func<MoreTool, MoreToolsViewModelBase> toolbarButton,
            Func<MoreTool, MoreToolsViewModelBase> item,
            Func<MoreTool, MoreToolsViewModelBase> panelTile)
        {
            var tool = new MoreTool(name, press);
            return (toolbarButton(tool), item(tool), panelTile(tool));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the parts this object built, with the main graph's rulers going before
                // the graph. The spectrum rulers and the attached bindings were registered with
                // ShouldDispose instead.
                capture.Dispose();
                ToolbarTray.Dispose();
                ThumbnailViewer.Dispose();
                waveformBuffers.Dispose();
                PropertiesSheet.Dispose();
                SerialDecoders.Dispose();
                OptionsPanel.Dispose();
                DockedPanelViewModel.Dispose();
                UtilityViewportGridViewModel.Dispose();
                measurementGrid.Dispose();
                Graph.RulersMeasurementViewModel.Dispose();
                Graph.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
