/*
 * Sets up the Mac front end at startup by filling the shared VelbebexIoC.Default container in two
 * phases. Initialize registers the feature-flag provider, a synchronizer built around the calling
 * thread's synchronization context, and the shared view-model types. RegisterServices binds
 * platform services such as dialogs, clipboard, fullscreen mode and icon providers, then calls
 * RegisterViewModels. RegisterViewModels resolves the view locator that RegisterServices just
 * bound and records, one call per pair, which Mac view type presents each view-model type. The
 * only state the three public methods share is that static container, so the thread they run on
 * and the order they run in both matter.
 */
using System.IO;
using System.Reactive.Concurrency;
using System.Threading;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
namespace SerialDecodingViews
{
    /// <summary>
    /// Startup wiring for the Mac front end. Initialize is meant to run before RegisterServices,
    /// because RegisterServices and RegisterViewModels resolve from VelbebexIoC.Default.
    /// </summary>
    public static class Bootstrapper
    {
        #region Methods

        /// <summary>
        /// Runs three first-phase steps in a fixed order: the feature-flag provider, then the
        /// synchronizer, then the shared view-model types. RegisterSynchronizer reads
        /// SynchronizationContext.Current, so the thread that calls Initialize decides which
        /// context the synchronizer's main scheduler posts to. Make this call from the thread whose
        /// context the UI work should use. A second call runs all three steps again against the
        /// same container.
        /// </summary>
        public static void Initialize ()
        {
            // The feature-flag provider is registered before every other startup step, so it is in
            // the container before the synchronizer and the shared view-model types are added.
            Velbebex.Services.FeatureFlagging.FeatureFlag.RegisterAppConfigFeaturesFlagProvider ();
            // The synchronizer goes in before RegisterFundamentalTypes runs, so ISynchronizer is
            // already bound in the default container while the shared types are being registered.
            RegisterSynchronizer ();
            // Registers the view-model layer's shared types in the same default container.
            // SynchronizedExceptionHandler, from this same Bootstrap class, is also the handler
            // the synchronizer factory passes to every Synchronizer it builds.
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes ();
        }
        #endregion

        /// <summary>
        /// Second startup phase. It registers the platform services and ends by mapping view models
        /// to views. Each registration goes to the shared VelbebexIoC.Default container, so calling
        /// this twice registers everything again.
        /// </summary>
        public static void RegisterServices ()
        {
            #region Methods

            // Every registration below goes through this local alias of the shared default
            // container. The dialog-service factory closes over it, so when that factory runs
            // later it resolves its dependency from this same container.
            var container = VelbebexIoC.Default;
            // The store is created once, before any registration. This lets both the interface
            // registration and the concrete-type registration below return this one object instead
            // of each building its own.
            var backendStore = new TableBackendStoreImpl ();

            // Mac interop types are registered first in this phase, ahead of the view locator and
            // the other service bindings that follow in the same container.
            Velbebex.Interop.MacOSX.Bootstrap.RegisterTypes ();
            // The locator must be bound before RegisterViewModels is called at the end of this
            // method. That method resolves IViewLocator and adds every view-model-to-view mapping
            // to the instance it gets back. If this line moved below that call, the resolve would
            // run before any locator is registered by this file.
            container.Register<IViewLocator, ViewLocator> ();
            // The factory ignores its type argument and returns the store created above. Anything
            // that resolves ITableBackendStore therefore gets the one shared instance rather than
            // a fresh TableBackendStoreImpl.
            container.Register<Velbebex.Interfaces.Table.ITableBackendStore, TableBackendStoreImpl> ().Factory (type => backendStore);
            // This binds the concrete type to the same captured instance. Resolving
            // TableBackendStoreImpl directly and resolving ITableBackendStore then yield the
            // identical object, so state stored through one path is visible through the other.
            container.Register<TableBackendStoreImpl> ().Factory (type => backendStore);
            // The lambda runs only when the dialog service is built, so IEventPublisher is
            // resolved at that moment, not at this line. It only has to be registered before
            // IDialogService is first resolved, not before this registration. Each run of the
            // factory constructs a new MacDialogService around the publisher it resolves.
            container.Register<Velbebex.MVVM.DialogService.IDialogService, MacDialogService> ().Factory (type => new MacDialogService (container.Resolve<Velbebex.Common.Types.Events.IEventPublisher> ()));
            container.Register<Velbebex.ViewModels.Services.Lifetime.IApplicationModel, AppLifetime> ();
            // Of the service registrations in this method, only the popup service is marked with
            // PreCreateInstance. The others carry either no modifier or a Factory.
            container.Register<Velbebex.Services.PopupService.IPopupService, PopupServiceImpl> ().PreCreateInstance ();
            // The message-box interface is bound to a type from the shared Velbebex.Services
            // namespace, not to a Mac-specific type like the neighbouring dialog bindings.
            container.Register<Velbebex.Interfaces.UI.IMessageBoxService, Velbebex.Services.DummyMessageBoxService> ();
            // MacSaveFileDialog is used twice in this file: here as the ISaveFileDialog service,
            // and in RegisterViewModels as the view for SaveDialogViewModel. A change to that
            // class affects both roles.
            container.Register<Velbebex.Interfaces.UI.ISaveFileDialog, MacSaveFileDialog> ();
            container.Register<Velbebex.Services.Viewports.IFullscreenModeService, FullscreenModeService> ();
            container.Register<Velbebex.Services.Clipboard.IClipboardService, ClipboardService> ();
            // The viewport and axis-layout request registers are bound by concrete type only, with
            // no interface. Consumers must resolve them by these class names.
            container.Register<ViewportRequestRegister> ();
            container.Register<AxisLayoutRequestRegister> ();
            // The five icon providers from here on are also registered by concrete type, with no
            // factory. How and when each instance is built is left to the container's default
            // handling.
            container.Register<ThemedCGImageIconProvider> ();
            container.Register<UpDownIconProvider> ();
            container.Register<ContextHelpIconProvider> ();
            container.Register<OptionsPanelTabIconProvider> ();
            container.Register<TitleBarIconProvider> ();
            // View mapping is the last step of this phase and depends on the IViewLocator binding
            // made near the top of this method.
            RegisterViewModels ();
            #endregion
        }

        /// <summary>
        /// For each view-model type, registers the Mac view type that presents it, with one
        /// Register call per pair: 374 calls, grouped by feature area. The method is public and can
        /// be called on its own. It resolves IViewLocator first, though, and in this file only
        /// RegisterServices binds that before calling it. Calling this a second time repeats every
        /// Register call on whatever locator the container then returns.
        /// </summary>
        public static void RegisterViewModels ()
        {
            #region Methods

            // The locator is resolved once, and every mapping below is added to this single
            // instance.
            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> ();

            // In every call in this method, the first generic argument is the view-model type and
            // the second is the view type. The main window and the toolbar views come first.
            viewLocator.Register<Velbebex.ViewModels.MainWindow.MainWindowViewModel, MainWindow2> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.ToolbarTrayViewModel, ToolbarTrayView> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.NotificationLogoToolbarViewModel, NotificationLogoToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.CapturePlaybackToolbarViewModel, CapturePlaybackToolbarView> ();
            // Channel group, range and range-option view models each get their own view. The range
            // option is kept separate from the range itself.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelGroupViewModel, ChannelGroupView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelRangeViewModel, ChannelRangeView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelRangeOptionViewModel, ChannelRangeOptionView> ();
            // The timebase, waveform-buffer and trigger-options toolbars are mapped here with the
            // other toolbar views, not in the timebase and trigger groups further down.
            viewLocator.Register<Velbebex.ViewModels.Toolbars.TimebaseToolbarViewModel, TimebaseToolbar> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.WaveformBufferToolbarViewModel, WaveformBufferToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.TriggerOptionsToolbarViewModel, TriggerOptionsToolbar> ();
            // View names in the trigger group do not always mirror their view models.
            // TriggerThreshold1ViewModel maps to ThresholdTriggerView, while
            // TriggerThreshold2ViewModel maps to TriggerThreshold2View. Find a pairing by reading
            // these lines, not by guessing from the name.
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerModeViewModel, TriggerModeView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerPreTriggerViewModel, PreTriggerView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerDirectionViewModel, TriggerDirectionView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerThreshold1ViewModel, ThresholdTriggerView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerThreshold2ViewModel, TriggerThreshold2View> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerHysteresisViewModel, TriggerHysteresisEditor> ();
            // These two cross over by name. TriggerTimeDelayViewModel uses TriggerTimeDelayView2,
            // and TriggerTimeDelayEnabledViewModel uses TriggerTimeDelayView. Swapping the view
            // types would show each view model in the other's view.
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerTimeDelayViewModel, TriggerTimeDelayView2> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerTimeDelayEnabledViewModel, TriggerTimeDelayView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerConditionViewModel, TriggerConditionView> ();
            // Pulse time follows the same uneven naming. The first pulse-time view model maps to
            // TriggerPulseTimeView, and the second maps to PulseTimeTriggerView.
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerPulseTime1ViewModel, TriggerPulseTimeView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerPulseTime2ViewModel, PulseTimeTriggerView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerPulseSourceViewModel, TriggerPulseSourceView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.Properties.TriggerAnalogSourceViewModel, TriggerAnalogSourceView> ();
            // The trigger-type selection item is shown in TriggerItemPanel. The trigger-type
            // selection option and trigger-type option view models are mapped separately, further
            // down, to TriggerTypeWindow and TriggerTypeView.
            viewLocator.Register<Velbebex.ViewModels.Triggers.TriggerTypeSelectionItemViewModel, TriggerItemPanel> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.FavouritesToolbarTrayViewModel, FavouritesToolbarTrayView> ();
            // From here to FullscreenModeToolbarViewModel, the MoreTools.Toolbar view models get
            // their toolbar views. Many of these tools also have an OptionsPanel tool view model
            // and a ToolsPanel view model mapped further down. Adding a tool usually means adding
            // a line in each of those groups as well as here.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.AboutToolbarViewModel, AboutToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.SaveDialogToolbarViewModel, SaveDialogToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.OpenDialogToolbarViewModel, OpenDialogToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.GuidedTestsToolbarViewModel, GuidedTestsToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.PrintToolbarViewModel, PrintToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.CopyAsTextToolbarViewModel, CopyAsTextToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.CopyAsImageToolbarViewModel, CopyAsImageToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ConnectDeviceToolbarViewModel, ConnectDeviceToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.NotesToolbarViewModel, NotesToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ConnectDetectToolbarViewModel, ConnectDetectToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.HelpToolbarViewModel, HelpToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.SettingsToolbarViewModel, SettingsToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ViewportsToolbarViewModel, ViewportsToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.WaveformLibraryToolbarViewModel, WaveformLibraryToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.AutoSetupToolbarViewModel, AutoSetupToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.MathChannelsToolbarViewModel, MathChannelsToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.MeasurementsToolbarViewModel, MeasurementsToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ReferenceWaveformToolbarViewModel, ReferenceWaveformToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ResetConfigurationToolbarViewModel, ResetConfigurationToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.MasksToolbarViewModel, MasksToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.SerialDecodingToolbarViewModel, SerialDecodingToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.SendFeedbackToolbarViewModel, SendFeedbackToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.RulersToolbarViewModel, RulersToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.MoreToolsToolbarViewModel, MoreToolsToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.FullscreenModeToolbarViewModel, FullscreenModeToolbarView> ();
            // Measurement lozenge, main grid and add view models each get their own view. The
            // edit-settings view model is mapped much later, beside the waveform navigator
            // entries.
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementLozengeViewModel, MeasurementLozengeView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementMainGridViewModel, MeasurementMainGridView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementAddViewModel, MeasurementAddView> ();
            // The options-panel tool items start here. This list is close to the toolbar list but
            // not the same. It has OpenFileToolViewModel and SaveFileToolViewModel where the
            // toolbar has OpenDialogToolbarViewModel and SaveDialogToolbarViewModel, and it has no
            // MoreTools entry.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.AboutToolViewModel, AboutToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.AutoSetupToolViewModel, AutoSetupToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ConnectDeviceToolViewModel, ConnectDeviceToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.CopyAsImageToolViewModel, CopyAsImageToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.CopyAsTextToolViewModel, CopyAsTextToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.GuidedTestsToolViewModel, GuidedTestsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.HelpToolViewModel, HelpToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.MasksToolViewModel, MasksToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.MathChannelsToolViewModel, MathChannelsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.MeasurementsToolViewModel, MeasurementsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.NotesToolViewModel, NotesToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ConnectDetectToolViewModel, ConnectDetectToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.OpenFileToolViewModel, OpenFileToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.PrintToolViewModel, PrintToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ReferenceWaveformsToolViewModel, ReferenceWaveformsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ResetConfigurationToolViewModel, ResetConfigurationToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.SaveFileToolViewModel, SaveFileToolItem> ();
            // These two file-dialog view models sit inside the options-panel block but map to Mac
            // dialog types, not tool items. Placement in this list does not imply a grouping of
            // the views themselves.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.ExportFileDialogViewModel, MacExportFileDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.OpenTemplateFileDialogViewModel, MacOpenTemplateFileDialog> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.SendFeedbackToolViewModel, SendFeedbackToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.SerialDecodingToolViewModel, SerialDecodingToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.SettingsToolViewModel, SettingsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.WaveformLibraryToolViewModel, WaveformLibraryToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ViewportsToolViewModel, ViewportsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.RulersToolViewModel, RulersToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.FullscreenModeToolViewModel, FullscreenModeToolItem> ();
            // Channel labels keep their three tool registrations together: options-panel tool,
            // toolbar and tools panel. Vehicle details and instruments do the same further down.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.ChannelLabelsToolViewModel, ChannelLabelsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.ChannelLabelsToolbarViewModel, ChannelLabelsToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ChannelLabelsToolsPanelViewModel, ChannelLabelsToolsPanelView> ();
            // Each vehicle-detail auto-complete list box view model maps to its own list-box view,
            // one per field. A new field needs both a view-model type and a line here.
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.ConfigurationAutoCompleteListBoxViewModel, ConfigurationAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.CylindersAutoCompleteListBoxViewModel, CylindersAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.EcuMakeAutoCompleteListBoxViewModel, EcuMakeAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.MakesAutoCompleteListBoxViewModel, MakesAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.ModelsAutoCompleteListBoxViewModel, ModelsAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.RecentVehicleAutoCompleteListBoxViewModel, RecentVehicleAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.TestConditionsAutoCompleteListBoxViewModel, TestConditionsAutoCompleteListBox> ();
            // Vehicle details keep their options-panel, toolbar and tools-panel registrations
            // together. The tools-panel view is named VehicleDetailsPanelItem, not after the view
            // model.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.VehicleDetailsToolViewModel, VehicleDetailsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.VehicleDetailsToolbarViewModel, VehicleDetailsToolbarView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.VehicleDetailsToolsPanelViewModel, VehicleDetailsPanelItem> ();
            // The vehicle details view model is shown in a window type. Its property view models
            // follow, and capacity gets two separate bindings, one for cubic inches and one for
            // litres.
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.VehicleDetailsViewModel, VehicleDetailsWindow> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityCubicInchesViewModel, CapacityCubicInchesBinding> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityLitresViewModel, CapacityLitresBinding> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel, VehicleDetailsYearView> ();
            viewLocator.Register<Velbebex.ViewModels.VehicleDetails.VehicleDetailsPropertiesViewModel, VehicleDetailsPropertiesView> ();
            // The ToolsPanel block starts here. Most views are named after the view model, but
            // ConnectDetectPanelItem and FullscreenModePanelItem break that pattern, so search for
            // them by these names.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.AboutToolsPanelViewModel, AboutToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.AutoSetupToolsPanelViewModel, AutoSetupToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ConnectDeviceToolsPanelViewModel, ConnectDeviceToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.CopyAsImageToolsPanelViewModel, CopyAsImageToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.CopyAsTextToolsPanelViewModel, CopyAsTextToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.GuidedTestsToolsPanelViewModel, GuidedTestsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.HelpToolsPanelViewModel, HelpToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.MasksToolsPanelViewModel, MasksToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.MathChannelsToolsPanelViewModel, MathChannelsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.MeasurementsToolsPanelViewModel, MeasurementsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.MoreToolsToolsPanelViewModel, MoreToolsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.NotesToolsPanelViewModel, NotesToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ConnectDetectToolsPanelViewModel, ConnectDetectPanelItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.OpenFileToolsPanelViewModel, OpenFileToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.PrintToolsPanelViewModel, PrintToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ReferenceWaveformsToolsPanelViewModel, ReferenceWaveformsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ResetConfigurationToolsPanelViewModel, ResetConfigurationToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.SaveFileToolsPanelViewModel, SaveFileToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.SendFeedbackToolsPanelViewModel, SendFeedbackToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.SerialDecodingToolsPanelViewModel, SerialDecodingToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.SettingsToolsPanelViewModel, SettingsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.ViewportsToolsPanelViewModel, ViewportsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.RulersToolsPanelViewModel, RulersToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.FullscreenModeToolsPanelViewModel, FullscreenModePanelItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.WaveformLibraryToolsPanelViewModel, WaveformLibraryToolsPanelView> ();
            // TimebaseCollectionConfigView is the view for two view models:
            // TimebaseCollectionConfigViewModel here, and
            // TimebaseCollectionConfigOptionPanelViewModel two lines down. A change to that view
            // shows up in both places.
            viewLocator.Register<Velbebex.ViewModels.Timebase.TimebaseCollectionConfigViewModel, TimebaseCollectionConfigView> ();
            viewLocator.Register<Velbebex.ViewModels.Timebase.TimebaseSampleConfigViewModel, TimebaseSampleConfigView> ();
            viewLocator.Register<Velbebex.ViewModels.Timebase.TimebaseCollectionConfigOptionPanelViewModel, TimebaseCollectionConfigView> ();
            viewLocator.Register<Velbebex.ViewModels.Timebase.TimebaseStreamingTransitionViewModel, StreamTransitionView> ();
            // The current-settings info view model for the timebase maps to SampleIntervalView, a
            // name that does not follow the view model's.
            viewLocator.Register<Velbebex.ViewModels.Timebase.Options.TimebaseCurrentSettingsInfoViewModel, SampleIntervalView> ();
            // The math library gets an options panel view and a per-channel view, mapped before
            // the graph entries.
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.MathLibraryOptionsPanelViewModel, MathLibraryOptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.MathLibraryChannelViewModel, MathLibraryChannelView> ();
            // Graph, ruler and zoom-overview view models map to their canvas and ruler views.
            // Single rulers and frequency rulers have separate view types.
            viewLocator.Register<Velbebex.ViewModels.Graph.GraphViewModel, GraphCanvasView> ();
            viewLocator.Register<Velbebex.ViewModels.Graph.RulersMeasurementViewModel, RulersView> ();
            viewLocator.Register<Velbebex.ViewModels.Graph.SingleRulerMeasurementViewModel, RulerMeasurementView> ();
            viewLocator.Register<Velbebex.ViewModels.Graph.FrequencyRulerMeasurementViewModel, FrequencyRulerView> ();
            viewLocator.Register<Velbebex.ViewModels.Graph.ZoomOverviewViewModel, ZoomOverviewView> ();
            viewLocator.Register<Velbebex.ViewModels.MainWindow.PropertiesSheetViewModel, PropertiesSheetView> ();
            viewLocator.Register<Velbebex.ViewModels.Toolbars.ToolsPanelViewModel, ToolsPanelView> ();
            // The channel options view model and each per-option view model are mapped here. Every
            // option, from enabled and coupling to colour and frequency counting, has its own view
            // type.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelOptionsViewModel, ChannelOptionsView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelEnabledOptionViewModel, ChannelEnabledOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelCouplingOptionViewModel, ChannelCouplingView> ();
            // The channel probe option is shown by ProbeGroupListView, not by a view named after
            // the option.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel, ProbeGroupListView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelResEnhanceOptionViewModel, ChannelResEnhanceOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelLowPassFilterOptionViewModel, ChannelLowPassFilterView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelZeroOffsetViewModel, ZeroOffsetView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelAnalogOffsetOptionViewModel, AnalogOffsetOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelBandwidthFilterOptionViewModel, BandwidthFilterView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ManageProbesViewModel, ManageProbesView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.VelbebexConnectProbeOptionViewModel, VelbebexConnectProbeView> ();
            // The probe parent buttons pair unevenly.
            // BuiltInOrIntelligentProbeParentButtonViewModel uses BuiltInProbeParentButton, while
            // IntelligentX1ProbeParentButtonViewModel uses the more general ProbeParentButtonView.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel, BuiltInProbeParentButton> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel, X1ProbeParentButton> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.IntelligentX1ProbeParentButtonViewModel, ProbeParentButtonView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.CustomProbeParentButtonViewModel, CustomProbeParentButton> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ProbeChildButtonViewModel, ProbeChildButtonView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ProbeGroupRowViewModel, ProbeGroupRowView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ProbeKFactorViewModel, ProbeKFactorView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelInvertOptionViewModel, ChannelInvertOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelHtPickupProbeModeViewModel, ProbeModeView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelNameViewModel, ChannelNameView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelColourViewModel, ChannelColourView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelFrequencyCountingViewModel, FrequencyCountingView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelFrequencyCountingRangesViewModel, ChannelFrequencyCountingRangesView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelLabelsViewportMemberViewModel, ChannelLabelsViewportMemberView> ();
            // Reference waveform group, item, add section, add buttons and manage section each get
            // their own view.
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel, ReferenceWaveformGroupView> ();
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformViewModel, ReferenceWaveformView> ();
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddSectionViewModel, ReferenceWaveformAddSectionView> ();
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddDataSourceButtonViewModel, AddDataSourceButtonView> ();
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddFileButtonViewModel, AddFileButtonView> ();
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformManageSectionViewModel, ReferenceWaveformManageSectionView> ();
            // ReferenceWaveformPropertiesViewModel uses ReferenceWaveformView2, while
            // ReferenceWaveformViewModel, a few lines up, uses ReferenceWaveformView.
            viewLocator.Register<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformPropertiesViewModel, ReferenceWaveformView2> ();
            // Maths channel group and formula editor pieces follow. The insert-items container,
            // sections, rows and items, including the empty placeholder item, each have their own
            // view.
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.MathsChannelGroupViewModel, MathsChannelView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.MathsFormulaEntryViewModel, FormulaEntryView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.SectionsContainerViewModel, InsertItemsView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.InsertableItemViewModel, InsertableItemView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertSectionViewModel, InsertSectionView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.EmptyInsertableItemViewModel, EmptyInsertableItemView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertableItemRowViewModel, InsertableItemRowView> ();
            // Two formula view models use two different views. MathsChannelFormulaViewModel uses
            // FormulaEntryView2, and MathsFormulaEntryViewModel, above, uses FormulaEntryView.
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.ValidatingTabs.MathsChannelFormulaViewModel, FormulaEntryView2> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.ValidatingTabs.MathsChannelDetailsViewModel, MathsChannelDetailsView> ();
            viewLocator.Register<Velbebex.ViewModels.MathsChannels.ValidatingTabs.MathsChannelRangeViewModel, MathsChannelRangeView> ();
            // Serial decoding starts here. The wizard's decoders, configuration and display steps
            // come first, then the table with its fields popover, font-size buttons and search
            // view.
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Decoders.SerialDecodingDecodersViewModel, SerialDecodingDecodersView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.SerialDecodingConfigurationViewModel, SerialDecodingConfigView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.SerialDecodingDisplayViewModel, SerialDecodingDisplayView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.SerialDecodingTableViewModel, SerialDecodingTableView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldsViewModel, FieldsPopover> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldItemViewModel, FieldItemCell> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.SerialDecodingTableFontSizeViewModel, FontSizeButtonsView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.SerialDecodingTableSearchViewModel, SerialDecodingSearchView> ();
            // Serial data sources pair unevenly. The analog source has AnalogSerialDataSourceView,
            // but the edge source uses SerialDecodingConfigView2, and the source list item uses
            // ChoiceItemView.
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource.AnalogSerialDataSourceViewModel, AnalogSerialDataSourceView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource.EdgeSerialDataSourceViewModel, SerialDecodingConfigView2> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource.SerialDecodingDataSourceItemViewModel, ChoiceItemView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.SerialDecodingNameOptionViewModel, SerialDecodingNameOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Decoders.SerialDecoderChoiceViewModel, SerialDecoderChoiceView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.SerialDecodingTimeRulersViewModel, SerialDecodingTimeRulersView> ();
            // Each advanced-option kind has its own view: bool, placeholder, short enum, long enum
            // and its auto-complete list, integer, baud rate and float. A new option kind needs
            // its own line here. AdvancedOptionItemViewModel maps to AdvancedOptionView.
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.BoolAdvancedOptionViewModel, BoolAdvancedOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.PlaceholderAdvancedOptionViewModel, PlaceholderOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.ShortEnumAdvancedOptionViewModel, ShortEnumOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.LongEnumAdvancedOptionViewModel, LongEnumOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.LongEnumAutoCompleteListBoxViewModel, LongEnumAutoCompleteView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.IntegerAdvancedOptionViewModel, IntegerOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.BaudRateAdvancedOptionViewModel, BaudRateAdvancedOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.FloatAdvancedOptionViewModel, FloatAdvancedOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel, AdvancedOptionView> ();
            // Graph and table packet display formats map to separate view types, followed by the
            // table-contents view and the decoder group view.
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.GraphPacketDisplayFormatViewModel, GraphDisplayFormat> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.TablePacketDisplayFormatViewModel, TableDisplayFormat> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Wizard.Display.SerialDecodingTableContentsViewModel, SerialDecodingTableContentsView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.SerialDecoderGroupViewModel, SerialDecoderGroupView> ();
            // Serial decoding table controls: export, the lookup popover and its items, then the
            // filter add, column, operator and query setup views, and the filter stack and filter
            // items.
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.SerialDecodingExportDataViewModel, ExportDataView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupViewModel, PopoverLookupView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemViewModel, LookupItemView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterAddViewModel, SerialDecodingFilterAddView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterColumnSetupViewModel, FilterColumnSelector> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterOperatorSetupViewModel, FilterOperatorSelector> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterQuerySetupViewModel, QuerySetupView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterViewModel, FilterStackView> ();
            viewLocator.Register<Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingTableFilterItemViewModel, SerialDecodingFilterView> ();
            // Rulers: the hide-show-all control, then the phase rulers and their options. The
            // upper custom option maps to UpperRulerOptionView, and the partitions option maps to
            // PartitionsOptionView.
            viewLocator.Register<Velbebex.ViewModels.Rulers.RulersHideShowAllViewModel, RulersHideShowAllView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersViewModel, PhaseRulersView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersEnabledOptionViewModel, PhaseRulersEnabledOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersBoundaryModeOptionViewModel, PhaseRulersBoundaryModeOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersCustomOptionsViewModel, PhaseRulersCustomOptionsView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.Custom.PhaseRulersLowerOptionViewModel, PhaseRulersLowerOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.Custom.PhaseRulersUpperOptionViewModel, UpperRulerOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.Custom.PhaseRulersUnitOptionViewModel, PhaseRulersUnitOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersPartitionsOptionViewModel, PartitionsOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Rulers.Phase.PhaseRulersWrapOptionViewModel, PhaseRulersWrapOptionView> ();
            // SettingsOptionPanelViewModel uses OptionsPanelView2, while OptionsPanelViewModel,
            // further down, uses OptionsPanelView. The settings sub-views for language,
            // preferences, theme, usage statistics, measurement system and start-up follow.
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.SettingsOptionPanelViewModel, OptionsPanelView2> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsLanguageViewModel, LanguageSelectorView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsPreferencesViewModel, PreferencesView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsThemeViewModel, ThemeSettingsView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsUsageStatisticsViewModel, UsageStatisticsView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsMeasurementSystemViewModel, MeasurementSystemView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsStartUpSettingsViewModel, StartUpSettingsView> ();
            // Dialog view models start here. Most map to window types, and item view models such
            // as recent files and device items map to smaller item views.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.AboutBoxViewModel, AboutWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.RecentFiles.RecentFilesDialogViewModel, RecentFilesWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.RecentFiles.RecentFileItemViewModel, RecentFileItemButton> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.UpdateDialogViewModel, UpdateDialogWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ColorPicker.ColorViewModel, ColorPickerWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ColorPicker.ColorButtonViewModel, ColorButtonView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel, GuidedFlowWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ZeroOffset.ZeroOffsetConfirmationViewModel, ZeroOffsetConfirmationView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ZeroOffset.ZeroOffsetResultsViewModel, ZeroOffsetResultsView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.DeviceSelectionViewModel, DeviceSelectionWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.DeviceItemViewModel, DeviceItemView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.UsageStatisticsNotificationViewModel, UsageStatisticsNotificationWindow> ();
            // Open, save, select-file and folder dialog view models map to Mac dialog types.
            // MacFolderDialog is mapped later, beside the waveform navigator entries.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.OpenDialogViewModel, MacOpenFileDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.SaveDialogViewModel, MacSaveFileDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.DeviceLostViewModel, DeviceLostImpl> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ConfirmationViewModel, ConfirmationDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.Printing.PrintCallerViewModel, PrintPreviewWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.Printing.PrintOutViewModel, PrintOutImageView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.SelectFileOpenDialogViewModel, MacSelectOpenFileDialog> ();
            // Each closed generic type is a separate key. SelectFileSaveDialogViewModel closed
            // over each save-format type needs its own line, paired with SelectFileSaveDialogImpl
            // closed over the same type argument.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.SelectFileSaveDialogViewModel<PPS.SaveFormatFirst>, SelectFileSaveDialogImpl<PPS.SaveFormatFirst>> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.SelectFileSaveDialogViewModel<PPS.SaveFormatSecond>, SelectFileSaveDialogImpl<PPS.SaveFormatSecond>> ();
            // The probe mismatch window and its per-item view are mapped separately, as is the
            // item view for each dialog that lists entries.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ProbeMismatch.ProbeMismatchDialogViewModel, ProbeMismatchWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ProbeMismatch.ProbeMismatchItemViewModel, ProbeMismatchItemView> ();
            // Progress, message, spinner and power-issues view models each map to their own dialog
            // or window type.
            viewLocator.Register<Velbebex.ViewModels.Dialogs.ProgressViewModel, ProgressDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.MessageViewModel, MessageDialogWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.SpinnerViewModel, SpinnerDialog> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.PowerIssuesViewModel, PowerIssuesWindow> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.TriggerTypeSelectionOptionViewModel, TriggerTypeWindow> ();
            // Options panels for channels, measurements, more tools, reference waveforms,
            // timebase, triggers, viewports, waveform navigator, rulers, digital channels and
            // signal generator follow. Each maps to its own panel view.
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.OptionsPanelViewModel, OptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.ChannelOptionsPanelViewModel, ChannelOptionsPanelView> ();
            // The channel options panel tabs, vertical, probes, DSP, display and axis scale, each
            // map to a tab view. The vertical tab reuses the name ChannelOptionsPanelView2.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelVerticalTabViewModel, ChannelOptionsPanelView2> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelProbesTabViewModel, ProbesTabView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelDspTabViewModel, ChannelOptionsDspTabView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelDisplayTabViewModel, ChannelOptionsDisplayTabView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Tabs.AxisScaleDisplayTabViewModel, AxisScaleDisplayView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.MeasurementsOptionsPanelViewModel, MeasurementsPanel> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.MoreToolsOptionsPanelViewModel, MoreToolsOptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.ReferenceWaveformOptionsPanelViewModel, ReferenceWaveformOptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.TimebaseOptionsPanelViewModel, TimebaseOptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.TriggerOptionsPanelViewModel, TriggerOptionsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.Triggers.TriggerTypeOptionViewModel, TriggerTypeView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.ViewportsOptionsPanelViewModel, ViewportsOptionsView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.WaveformNavigatorOptionsPanelViewModel, WaveformNavigatorOptionsPanel> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.RulersOptionsPanelViewModel, RulersOptionsPanel> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.DigitalChannelsOptionsPanelViewModel, DigitalChannelsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.DigitalGroupOptionsPanelViewModel, DigitalGroupOptionsPanel> ();
            // Digital group tabs for channels and display map to their own tab views, mapped next
            // to the digital options panels, not with the other digital channel entries further
            // down.
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.Tabs.DigitalGroupChannelTabViewModel, DigitalGroupChannelTabView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.Tabs.DigitalGroupDisplayTabViewModel, GroupDisplayTabView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.SignalGeneratorOptionsPanelViewModel, SignalGeneratorOptionsPanel> ();
            // Waveform navigator thumbnail size, maximum buffers and thumbnail view models map to
            // their views. The thumbnail viewer and capture-time option are mapped a little
            // further down.
            viewLocator.Register<Velbebex.ViewModels.WaveformNavigator.ThumbnailSizeViewModel, ThumbnailSizeView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformNavigator.MaxBuffersViewModel, MaxBuffersView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformNavigator.WaveformNavigatorThumbnailViewModel, WaveformThumbnailView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementEditSettingsViewModel, MeasurementEditSettingsView> ();
            viewLocator.Register<Velbebex.ViewModels.Dialogs.File.FolderBrowserDialogViewModel, MacFolderDialog> ();
            // The save-file process window and its test-and-measurement component and file-type
            // auto-complete list each get their own view.
            viewLocator.Register<Velbebex.ViewModels.SaveFileProcess.SaveFileProcessViewModel, SaveFileWindow> ();
            viewLocator.Register<Velbebex.ViewModels.SaveFileProcess.TestAndMeasurementDialogComponentViewModel, TestAndMeasurementDialogView> ();
            viewLocator.Register<Velbebex.ViewModels.SaveFileProcess.FileTypeAutoCompleteListBoxViewModel, FileTypeAutoCompleteListBox> ();
            viewLocator.Register<Velbebex.ViewModels.Notes.NotesViewModel, NoteEditorView> ();
            viewLocator.Register<Velbebex.ViewModels.ConnectDetect.ConnectDetectViewModel, ConnectDetectView> ();
            viewLocator.Register<Velbebex.ViewModels.ConnectDetect.ConnectDetectChannelIndicatorViewModel, ChannelIndicatorView> ();
            // The general docked panel and the measurement docked panel map to distinct view
            // types.
            viewLocator.Register<Velbebex.ViewModels.DockedPanel.DockedPanelViewModel, DockedPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.DockedPanel.MeasurementDockedPanelViewModel, MeasurementDockedPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformNavigator.ThumbnailViewerViewModel, ThumbnailViewerView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformNavigator.CaptureTimeVisibilityOptionViewModel, CaptureTimeOptionView> ();
            // The probe editing tabs follow: details, units and unit sources, ranges, scaling with
            // equation and table, and options with software filter selection and low cutoff
            // frequency.
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.ProbeDetailsViewModel, ProbeDetailsView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.ProbeDetailsUnitsViewModel, ProbeUnitsView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.UnitSourceItemViewModel, UnitSourceItemView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeRangesViewModel, ProbeRangesView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeScalingViewModel, ProbeScalingView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingEquationViewModel, ProbesScalingView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingTableViewModel, ProbesScalingTableView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsViewModel, ProbeOptionsView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.SoftwareFilterSelectionOptionViewModel, SoftwareFilterSelectionView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.SoftwareFilterSelectionItemViewModel, SoftwareFilterSelectionItemView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsLowCutoffFrequencyViewModel, ProbeLowCutoffView> ();
            // Viewport layout: add, layout and axis-layout views. MainViewportGridViewModel uses
            // ViewportGridView, while ViewportGridViewModel, further down, uses ViewportGridView2.
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewsOptionsPanel.AddViewsViewModel, AddViewsPanel> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewsOptionsPanel.LayoutViewsViewModel, LayoutViewsView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewsOptionsPanel.AxisLayoutViewModel, AxisLayoutView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.MainViewportGrid.MainViewportGridViewModel, ViewportGridView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewsOptionsPanel.ManageGraphViewModel, ManageGraphView> ();
            // Viewport members are registered as header and body pairs: graph, measurements,
            // thumbnail viewer, notes, connect detect, channel labels, main grid and serial
            // decoding table.
            viewLocator.Register<Velbebex.ViewModels.Viewports.GraphMember.GraphMemberBodyViewModel, GraphMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.GraphMember.GraphMemberHeaderViewModel, GraphMemberHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.Measurements.MeasurementsMemberBodyViewModel, MeasurementsMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.Measurements.MeasurementsMemberHeaderViewModel, MeasurementsMemberHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberHeaderViewModel, ThumbnailMemberHeader> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberBodyViewModel, ThumbnailMemberBody> ();
            // Viewport channel toggles: the overall toggle, data-source items, serial decoding and
            // digital each have their own toggle view.
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel.ViewChannelToggleViewModel, ViewportChannelToggleView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel.DataSourceToggleItemViewModel, DataSourceToggleItemView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel.SerialDecodingToggleViewModel, SerialDecodingToggleView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel.DigitalToggleViewModel, DigitalToggleView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewsOptionsPanel.ViewNameViewModel, ViewNameEditor> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewportGridViewModel, ViewportGridView2> ();
            // The viewport view model itself is shown by DockingView, not by a view named after
            // it.
            viewLocator.Register<Velbebex.ViewModels.Viewports.ViewportViewModel, DockingView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.Notes.NotesMemberHeaderViewModel, NotesMemberHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.Notes.NotesMemberBodyViewModel, NotesMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect.ConnectDetectMemberHeaderViewModel, ConnectDetectMemberHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect.ConnectDetectMemberBodyViewModel, ConnectDetectMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.UtilityViewportGridViewModel, UtilityViewportGridView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.MainViewportGrid.MainViewportGridHeaderViewModel, MainViewportGridHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.MainViewportGrid.MainViewportGridMemberBodyViewModel, MainViewportGridMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels.ChannelLabelsMemberBodyViewModel, ChannelLabelsMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels.ChannelLabelsMemberHeaderViewModel, ChannelLabelsMemberHeaderView> ();
            viewLocator.Register<Velbebex.ViewModels.ChannelOptions.ChannelLabelInformationViewModel, ChannelLabelInformationView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding.SerialDecodingTableMemberBodyViewModel, SerialDecodingTableMemberBodyView> ();
            viewLocator.Register<Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding.SerialDecodingTableMemberHeaderViewModel, SerialDecodingTableMemberHeaderView> ();
            // The waveform library authentication control has separate views for its logged-in and
            // logged-out view models, plus the control itself.
            viewLocator.Register<Velbebex.ViewModels.WaveformLibrary.AuthenticationControlViewModel, AuthenticationView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformLibrary.AuthControlLoggedInViewModel, LoggedInAuthView> ();
            viewLocator.Register<Velbebex.ViewModels.WaveformLibrary.AuthControlLoggedOutViewModel, LoggedOutAuthView> ();
            viewLocator.Register<Velbebex.ViewModels.Settings.SettingsUpdateCheckViewModel, UpdateCheckSettingsView> ();
            // Digital channels: port group, pins and pin items, pin enabled state, group, port
            // threshold, group creation and group pin views.
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPortGroupViewModel, DigitalPortGroupView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinsViewModel, DigitalPinsView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinsItemViewModel, DigitalPinItemView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPin.DigitalPinEnabledViewModel, DigitalPinEnabledView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalGroupViewModel, DigitalChannelView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.DigitalPortThresholdViewModel, DigitalPortThresholdView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.CreateDigitalGroupViewModel, CreateDigitalGroupView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupPinsViewModel, GroupPinsView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupPinViewModel, GroupPinView> ();
            viewLocator.Register<Velbebex.ViewModels.DigitalChannels.Groups.GroupTogglePinViewModel, GroupTogglePinView> ();
            // Spectrum timebase options, then axis configuration and the Y-axis, X-axis, decades,
            // unit, zoom and current-settings options, each with its own view.
            viewLocator.Register<Velbebex.ViewModels.Timebase.Options.SpectrumWindowFunctionOptionViewModel, SpectrumWindowFunctionView> ();
            viewLocator.Register<Velbebex.ViewModels.Timebase.Options.SpectrumBinsNumberOptionViewModel, SpectrumBinsNumberView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.SpectrumAxisConfigViewModel, SpectrumAxisConfigView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumYAxisDisplayModeOptionViewModel, SpectrumYAxisDisplayModeView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumYAxisScaleOptionViewModel, SpectrumYAxisScaleView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumXAxisScaleOptionViewModel, XAxisScaleOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumNumberOfDecadesOptionViewModel, DecadesOptionView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumLogarithmicUnitOptionViewModel, LogarithmicUnitView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumDisplayZoomOptionViewModel, SpectrumDisplayZoomView> ();
            viewLocator.Register<Velbebex.ViewModels.Spectrum.Options.SpectrumCurrentSettingsInfoViewModel, SpectrumCurrentSettingsInfoView> ();
            // The spectrum measurement edit view models, for peak span, rulers, harmonics and the
            // general edit, map to their edit views.
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls.SpectrumPeakSpanViewModel, SpectrumPeakSpanView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementWithRulersEditViewModel, SpectrumMeasurementWithRulersView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementWithHarmonicsEditViewModel, SpectrumMeasurementWithHarmonicsEditView> ();
            viewLocator.Register<Velbebex.ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementEditViewModel, SpectrumMeasurementEditView> ();
            // Instruments keep their toolbar, options-panel tool and tools-panel registrations
            // together, followed by the instruments panel and selection button.
            viewLocator.Register<Velbebex.ViewModels.MoreTools.Toolbar.InstrumentsToolbarViewModel, InstrumentsToolbarItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.OptionsPanel.InstrumentsToolViewModel, InstrumentsToolItem> ();
            viewLocator.Register<Velbebex.ViewModels.MoreTools.ToolsPanel.InstrumentsToolsPanelViewModel, InstrumentsToolsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.OptionsPanel.InstrumentsOptionsPanelViewModel, InstrumentsPanelView> ();
            viewLocator.Register<Velbebex.ViewModels.Instruments.InstrumentsSelectionItemViewModel, InstrumentButton> ();
            // The signal generator group, its basic, sweep and triggers tabs, and its enabled
            // option end the mapping list.
            viewLocator.Register<Velbebex.ViewModels.SignalGenerator.SignalGeneratorGroupViewModel, SignalGeneratorGroupView> ();
            viewLocator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorBasicTabViewModel, SignalGeneratorBasicTabView> ();
            viewLocator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorSweepTabViewModel, SignalGeneratorSweepTabView> ();
            viewLocator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorTriggersTabViewModel, SignalGeneratorTriggersTabView> ();
            viewLocator.Register<Velbebex.ViewModels.SignalGenerator.OptionsPanel.SignalGeneratorEnabledViewModel, SignalGeneratorEnabledView> ();
            #endregion
        }

        /// <summary>
        /// Builds the scheduler for the synchronizer from the current thread's synchronization
        /// context, then registers a factory that creates Synchronizer instances around it. The
        /// context is read once, when this runs, not when a synchronizer is later resolved.
        /// </summary>
        private static void RegisterSynchronizer ()
        {
            #region Methods

            // SynchronizationContext.Current belongs to the calling thread, so the context
            // captured here is the one set on whatever thread called Initialize.
            var synchronizationContext = SynchronizationContext.Current;

            // With no context on the calling thread, a plain SynchronizationContext is used
            // instead. Its Post queues callbacks to the thread pool rather than to a particular
            // thread, so work sent through this scheduler is then not tied to the calling thread.
            if (synchronizationContext == null)
                synchronizationContext = new SynchronizationContext ();

            // The Rx scheduler is created once here. Every Synchronizer the factory below builds
            // shares this same scheduler and, through it, the same captured context.
            var scheduler = new SynchronizationContextScheduler (synchronizationContext);

            // Each time the factory runs, it constructs a new Synchronizer from three things: the
            // context scheduler captured above, the Rx thread-pool scheduler singleton, and the
            // exception handler exposed by the view-model Bootstrap class.
            VelbebexIoC.Default.Register<Velbebex.MVVM.Interfaces.ISynchronizer, Velbebex.MVVM.Base.Synchronizer> ().Factory (type => new Velbebex.MVVM.Base.Synchronizer (scheduler, (IScheduler) ThreadPoolScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler));
            #endregion
        }
    }
}
