/*
 * xUnit tests that drive the main window view model through its toolbars and panels and then check
 * the state of its view models. Many also build AppKit views over those models and check what the
 * views show or what pressing their controls does. Others measure synthetic captures directly and
 * check the formatted values and statistics. The constructor registers view services and a single
 * shared IViewLocator in VelbebexIoC.Default when they are missing, then maps view models to
 * views. Helpers open a tool through the More Tools toolbar, find controls with Descendants, press
 * by MouseDown then MouseUp, and take a capture by running playback Toggle twice.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using System.Reactive.Concurrency;
using SerialDecodingViews;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.GarraRio.Capture;
using Velbebex.GarraRio.Channels;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DockedPanel;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Rulers.Phase;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Toolbars;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other, which matters because
    /// they share VelbebexIoC.Default and its locator.
    /// </summary>
    [Collection("Host")]
    public class MeasureTests
    {
        public MeasureTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            // The factory returns the same instance every time, so each test's constructor reuses
            // one locator and adds its mappings to it.
            if (!container.IsRegistered<IViewLocator>())
            {
                var shared = new ViewLocator();
                container.Register<IViewLocator>().Factory(type => shared);
            }
            var locator = container.Resolve<IViewLocator>();
            // These mappings are what views built in the tests use to locate views for the child
            // view models they hold.
            locator.Register<MeasurementAddViewModel, MeasurementAddView>();
            // The phase ruler views, as Bootstrapper.RegisterViewModels maps them.
            locator.Register<PhaseRulersEnabledOptionViewModel, PhaseRulersEnabledOptionView>();
            locator.Register<PhaseRulersBoundaryModeOptionViewModel, PhaseRulersBoundaryModeOptionView>();
            locator.Register<PhaseRulersCustomOptionsViewModel, PhaseRulersCustomOptionsView>();
            locator.Register<PhaseRulersLowerOptionViewModel, PhaseRulersLowerOptionView>();
            locator.Register<PhaseRulersUpperOptionViewModel, UpperRulerOptionView>();
            locator.Register<PhaseRulersUnitOptionViewModel, PhaseRulersUnitOptionView>();
            locator.Register<PhaseRulersPartitionsOptionViewModel, PartitionsOptionView>();
            locator.Register<PhaseRulersWrapOptionViewModel, PhaseRulersWrapOptionView>();
            locator.Register<RulersMeasurementViewModel, RulersView>();
            locator.Register<SingleRulerMeasurementViewModel, RulerMeasurementView>();
            locator.Register<FrequencyRulerMeasurementViewModel, FrequencyRulerView>();
            locator.Register<ZoomOverviewViewModel, ZoomOverviewView>();
            locator.Register<MeasurementEditSettingsViewModel, MeasurementEditSettingsView>();
            locator.Register<MeasurementMainGridViewModel, MeasurementMainGridView>();
            locator.Register<MeasurementLozengeViewModel, MeasurementLozengeView>();
        }

        [Fact]
        public void MeasurementsPanelViewAddsTheClickedMeasurementOnTheChosenChannel()
        {
            var main = new MainWindowViewModel();
            var view = new MeasurementsPanel(OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements"));
            var adds = Descendants<MeasurementAddView>(view).ToList();

            // There is one add button for each MeasurementKind value, so adding a kind to the enum
            // needs a matching add view.
            Assert.Equal(System.Enum.GetValues(typeof(MeasurementKind)).Length, adds.Count);
            Assert.All(Descendants<MeasurementStack>(view), stack => Assert.IsType<ThemedButton3>(stack.ArrangedSubviews[0]));
            // Releasing the third channel choice picks the channel, which the assertion below ties
            // to the name "C".
            Descendants<ChoiceItemButton>(view).ElementAt(2).MouseUp(null);
            adds.Single(a => a.TitleKey == "Measurements.DutyCycle").OnClick();

            // Adding the first measurement opens the measurement docked panel on the main window.
            var docked = Assert.IsType<MeasurementDockedPanelViewModel>(main.DockedPanelViewModel.CurrentOption);
            var lozenge = docked.MeasurementMainGridViewModel.Measurements.Single();
            Assert.Equal(MeasurementKind.DutyCycle, lozenge.Kind);
            Assert.Equal("C", lozenge.ChannelAndRulerViewName);
        }

        [Fact]
        public void MeasurementsPanelViewShowsOnlyTheNewEntriesOfAClearedGroup()
        {
            var panel = OpenTool<MeasurementsOptionsPanelViewModel>(new MainWindowViewModel(), "Measurements");
            var view = new MeasurementsPanel(panel);
            // Add views outside BasicMeasurements are counted first, so the check after the Clear
            // does not depend on how many the other groups hold.
            var others = Descendants<MeasurementAddView>(view).Count() - panel.BasicMeasurements.Count;

            // Clear followed by Add means the view must drop every old entry of the group and show
            // only the new one.
            panel.BasicMeasurements.Clear();
            panel.BasicMeasurements.Add(new MeasurementAddViewModel(MeasurementKind.DutyCycle, _ => { }));

            Assert.Equal(others + 1, Descendants<MeasurementAddView>(view).Count());
        }

        [Fact]
        public void SpectrumDisplayModeViewSelectsTheViewModelsChoice()
        {
            var axis = new SpectrumAxisConfigViewModel();
            var view = new SpectrumYAxisDisplayModeView(axis.SpectrumYAxisDisplayModeOptionVm);
            var cells = view.Subviews.OfType<CollectionGridView<SpectrumYAxisDisplayModeOptionViewModel>>().Single().Subviews.OfType<ThemedButton2>().ToArray();

            Assert.Equal(new[] { "Magnitude", "Average", "PeakHold" }, cells.Select(c => c.ResourceKey));
            // The first cell starts selected. Setting the mode in the view model moves the
            // selection to the third cell and clears the first.
            Assert.True(cells[0].IsSelected);
            axis.SpectrumYAxisDisplayModeOptionVm.CurrentDisplayMode = "PeakHold";
            Assert.True(cells[2].IsSelected && !cells[0].IsSelected);
        }

        /// <summary>
        /// Runs ShowPanel of the More Tools toolbar, presses the tool with the given name, and
        /// asserts that the options panel now shows T. Single throws unless exactly one toolbar or
        /// item matches.
        /// </summary>
        private static T OpenTool<T>(MainWindowViewModel main, string name) where T : ViewModelBase
        {
            main.ToolbarTray.Toolbars.OfType<MoreToolsToolbarViewModel>().Single().ShowPanel.Execute(null);
            var moreTools = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            moreTools.Items.Single(i => i.Tool.Name == name).PressButton.Execute(null);
            return Assert.IsType<T>(main.OptionsPanel.CurrentOption);
        }

        /// <summary>
        /// Builds a view in SerialDecodingViews by type name through its one-argument constructor;
        /// an unknown name gives a null type and CreateInstance throws.
        /// </summary>
        private static NSView View(string name, object viewModel) =>
            (NSView)System.Activator.CreateInstance(typeof(MeasurementsPanel).Assembly.GetType("SerialDecodingViews." + name), viewModel);

        private static void Click(NSView root, string title)
        {
            // Matches on Title or StringValue, because these views show resource keys as their
            // text; First throws when no button matches.
            Press(Descendants<NSButton>(root).First(b => b.Title == title || b.StringValue == title));
        }

        private static void Press(NSView button)
        {
            // Down then up, so controls that act on either event respond as they would to a real
            // click.
            button.MouseDown(null);
            button.MouseUp(null);
        }

        private static TimebaseOptionsPanelViewModel TimebasePanel(MainWindowViewModel main) =>
            (TimebaseOptionsPanelViewModel)main.ToolbarTray.Toolbars.OfType<TimebaseToolbarViewModel>().Single().Panel;

        /// <summary>
        /// Assumes the docked panel is the measurement panel; Single throws unless its grid holds
        /// exactly one measurement.
        /// </summary>
        private static MeasurementLozengeViewModel AddedMeasurement(MainWindowViewModel main) =>
            ((MeasurementDockedPanelViewModel)main.DockedPanelViewModel.CurrentOption).MeasurementMainGridViewModel.Measurements.Single();

        [Fact]
        public void LozengeViewShowsTheMeasurementsValue()
        {
            var main = new MainWindowViewModel();
            OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements").TimeMeasurements.Single(m => m.Kind == MeasurementKind.DutyCycle).AddMeasurementCommand.Execute(null);
            var lozenge = AddedMeasurement(main);

            var view = new MeasurementLozengeView(lozenge);

            Assert.Contains(Descendants<ThemedTextField3>(view), f => f.StringValue == lozenge.Value);
        }

        [Fact]
        public void MeasurementsShowTheirValuesOnEachCaptureAtTheTimebaseInForceWithTheirStatistics()
        {
            var main = new MainWindowViewModel();
            var panel = OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements");
            // The channel is chosen before each add, so Frequency is added on channel index 1 and
            // THD on index 0.
            panel.ChannelChoices[1].Select.Execute(null);
            panel.BasicMeasurements.Single(m => m.Kind == MeasurementKind.Frequency).AddMeasurementCommand.Execute(null);
            panel.ChannelChoices[0].Select.Execute(null);
            panel.SpectrumMeasurements.Single(m => m.Kind == MeasurementKind.TotalHarmonicDistortion).AddMeasurementCommand.Execute(null);
            var grid = ((MeasurementDockedPanelViewModel)main.DockedPanelViewModel.CurrentOption).MeasurementMainGridViewModel;
            var frequency = grid.Measurements[0];
            var capture = main.ToolbarTray.Toolbars.OfType<CapturePlaybackToolbarViewModel>().Single().Toggle;
            var timebase = main.ToolbarTray.Toolbars.OfType<TimebaseToolbarViewModel>().Single();

            // Two toggles bring playback back to where it started, and as the assertions show,
            // they yield one capture.
            capture.Execute(null);
            capture.Execute(null);
            Assert.Equal(("200", "0.00"), (frequency.Value, grid.Measurements[1].Value));
            // After two Next steps the next capture gives 40.0, while the statistics keep both
            // captures: minimum 40.0, maximum 200 and count 2.
            timebase.Next.Execute(null);
            timebase.Next.Execute(null);
            capture.Execute(null);
            capture.Execute(null);

            Assert.Equal("40.0", frequency.Value);
            Assert.Equal(("40.0", "200", 2), (frequency.MinimumValue, frequency.MaximumValue, frequency.CountValue));
        }

        /// <summary>
        /// A one-channel buffer under key 0 whose samples come from sample(i) for each index.
        /// </summary>
        private static StandInBuffer Capture(System.Func<int, double> sample) =>
            new StandInBuffer(1, System.DateTime.Now, 1e-3, new Dictionary<int, double[]> { [0] = Enumerable.Range(0, StandInBuffer.Length).Select(sample).ToArray() });

        /// <summary>
        /// Builds a lozenge on the first channel of a fresh channel set, with the default edit
        /// settings for the kind and no main window. Each capture is measured in order, so the
        /// statistics add up.
        /// </summary>
        private static MeasurementLozengeViewModel Measured(MeasurementKind kind, params StandInBuffer[] captures)
        {
            var channels = StandInChannels.Create();
            var lozenge = new MeasurementLozengeViewModel(kind, MeasurementDefinitions.CreateEditSettings(kind, channels, channels[0]), new MeasurementMainGridViewModel(null, null));
            foreach (var capture in captures)
                lozenge.Measure(capture);
            return lozenge;
        }

        [Fact]
        public void TimeMeasurementsOfAPulseTrainComeFromItsEdgesAndLevels()
        {
            // 2 V pulses every 64 samples of 39.0625 µs, each ramping over 4 samples and crossing
            // 1 V 16 samples apart.
            var pulses = Capture(i => i % 64 < 4 ? i % 64 * 0.5 : i % 64 < 16 ? 2 : i % 64 < 20 ? 2 - (i % 64 - 16) * 0.5 : 0);
            // A period of 64 samples is 64 * 39.0625 µs = 2.5 ms, so 400 Hz. The rise crosses 1 V
            // at sample 2 and the fall at sample 18, giving 16 / 64 = 25 % duty and 625 µs high.
            // From 10 % to 90 % of 2 V is samples 0.4 to 3.6, so 3.2 * 39.0625 = 125 µs.
            var kinds = new[] { MeasurementKind.Frequency, MeasurementKind.Period, MeasurementKind.PeakToPeak, MeasurementKind.DutyCycle, MeasurementKind.HighPulseWidth, MeasurementKind.RiseTime, MeasurementKind.FallTime };

            Assert.Equal(new[] { "400", "2.50 ms", "2.00 V", "25.0", "625 µs", "125 µs", "125 µs" }, kinds.Select(k => Measured(k, pulses).Value));
        }

        [Fact]
        public void SpectrumMeasurementsOfASineWithASecondHarmonicComeFromItsSpectrum()
        {
            // 1 V peak at 400 Hz over the 10 ms, with a tenth of it at 800 Hz.
            var sine = Capture(i => System.Math.Sin(8 * System.Math.PI * i / 256) + 0.1 * System.Math.Sin(16 * System.Math.PI * i / 256));
            var kinds = new[] { MeasurementKind.FrequencyAtPeak, MeasurementKind.TotalHarmonicDistortion, MeasurementKind.TotalPower };

            Assert.Equal(new[] { "400", "10.0", "505 m" }, kinds.Select(k => Measured(k, sine).Value));
        }

        [Fact]
        public void AMeasurementTheSamplesCannotGiveHasNoValueAndAddsNothingToTheStatistics()
        {
            var flat = Capture(i => 0);
            var sine = Capture(i => System.Math.Sin(8 * System.Math.PI * i / 256));

            // The sine is measured first and the flat capture last. The flat capture gives no
            // value, so Value is empty while the count stays 1 and the average stays at the sine's
            // 400.
            var frequency = Measured(MeasurementKind.Frequency, sine, flat);
            Assert.Equal(("", 1, "400"), (frequency.Value, frequency.CountValue, frequency.AverageValue));
            Assert.Equal("", Measured(MeasurementKind.FrequencyAtPeak, flat).Value);
            // A pure sine has neither noise nor a second tone.
            Assert.Equal("", Measured(MeasurementKind.SignalToNoiseRatio, sine).Value);
            Assert.Equal("", Measured(MeasurementKind.IntermodulationDistortion, sine).Value);
            // Unlike the frequency, the peak-to-peak of a flat capture does have a value, 0.00 V.
            Assert.Equal("0.00 V", Measured(MeasurementKind.PeakToPeak, flat).Value);
        }

        [Fact]
        public void StatisticsRunOverTheCapturesSinceTheLastReset()
        {
            // i % 2 alternates 0 and 1, so the peak-to-peak values are 1, 2 and 3 V. Value is the
            // latest, 3; the mean is 2; and 816 mV is sqrt(((1-2)² + 0 + (3-2)²) / 3).
            var peakToPeak = Measured(MeasurementKind.PeakToPeak, Capture(i => i % 2), Capture(i => 2 * (i % 2)), Capture(i => 3 * (i % 2)));
            Assert.Equal(("3.00 V", "1.00 V", "3.00 V", "2.00 V", "816 mV", 3),
                (peakToPeak.Value, peakToPeak.MinimumValue, peakToPeak.MaximumValue, peakToPeak.AverageValue, peakToPeak.StandardDeviationValue, peakToPeak.CountValue));

            // The reset clears the minimum and the count. The next capture alone then sets minimum
            // and average to 4 V, with a deviation of 0.
            peakToPeak.ResetStatistics();
            Assert.Equal(("", 0), (peakToPeak.MinimumValue, peakToPeak.CountValue));
            peakToPeak.Measure(Capture(i => 4 * (i % 2)));
            Assert.Equal(("4.00 V", "4.00 V", "0.00 V", 1), (peakToPeak.MinimumValue, peakToPeak.AverageValue, peakToPeak.StandardDeviationValue, peakToPeak.CountValue));
        }

        /// <summary>
        /// Adds the kind from the chosen group of the Measurements panel. It returns the added
        /// lozenge and an action that takes one capture by toggling playback twice.
        /// </summary>
        private static (MeasurementLozengeViewModel, System.Action) Added(MainWindowViewModel main, System.Func<MeasurementsOptionsPanelViewModel, IEnumerable<MeasurementAddViewModel>> group, MeasurementKind kind)
        {
            group(OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements")).Single(m => m.Kind == kind).AddMeasurementCommand.Execute(null);
            var capture = main.ToolbarTray.Toolbars.OfType<CapturePlaybackToolbarViewModel>().Single().Toggle;
            return (AddedMeasurement(main), () => { capture.Execute(null); capture.Execute(null); });
        }

        [Fact]
        public void BetweenRulersTheChosenViewsRulersBoundWhatIsMeasured()
        {
            var main = new MainWindowViewModel();
            var (frequency, capture) = Added(main, p => p.BasicMeasurements, MeasurementKind.Frequency);
            // With the BetweenRulers scope and no time rulers set, the measurement has no value.
            frequency.EditSettingsViewModel.SelectedScope = "BetweenRulers";
            var time = main.Graph.RulersMeasurementViewModel.TimeRuler;

            capture();
            Assert.Equal("", frequency.Value);
            // Rulers at 0 and 10 ms bound the same samples that give 200 without rulers.
            time.First = new EngineeringNumber(0, EngineeringUnit.Seconds);
            time.Second = new EngineeringNumber(10e-3, EngineeringUnit.Seconds);
            capture();
            Assert.Equal("200", frequency.Value);
            // Under a period between the rulers has too few edges to give one.
            time.Second = new EngineeringNumber(4e-3, EngineeringUnit.Seconds);
            capture();
            Assert.Equal("", frequency.Value);

            // Choosing the second measurement window gives 200 again with the same 0 to 4 ms
            // rulers.
            frequency.EditSettingsViewModel.MeasurementWindows[1].Select.Execute(null);
            capture();
            Assert.Equal("200", frequency.Value);
        }

        [Fact]
        public void BetweenTheSpectrumViewsRulersASpectrumMeasurementTakesTheirBins()
        {
            var main = new MainWindowViewModel();
            // Clicking the spectrum entry adds a viewport at index 1 of the main grid, and its
            // body content is a GraphViewModel with its own rulers.
            Click(new AddViewsPanel(OpenTool<ViewportsOptionsPanelViewModel>(main, "Viewports").AddViewportViewModel), "Spectrum.SpectrumLabel");
            var spectrum = (GraphViewModel)main.UtilityViewportGridViewModel.MainViewportGrid.Viewports[1].MemberHeaders[0].Body.MemberContent;
            var (peak, capture) = Added(main, p => p.SpectrumMeasurements, MeasurementKind.FrequencyAtPeak);
            peak.EditSettingsViewModel.SelectedScope = "BetweenRulers";
            peak.EditSettingsViewModel.MeasurementWindows[1].Select.Execute(null);

            // Rulers at 100 and 300 around the peak give 200. Moving First to 1000 leaves the peak
            // out of their span and gives no value.
            spectrum.RulersMeasurementViewModel.TimeRuler.First = N(100);
            spectrum.RulersMeasurementViewModel.TimeRuler.Second = N(300);
            capture();
            Assert.Equal("200", peak.Value);
            spectrum.RulersMeasurementViewModel.TimeRuler.First = N(1000);
            capture();
            Assert.Equal("", peak.Value);
        }

        [Fact]
        public void WithTheChannelRulersEdgesAreFoundAtTheSignalRulers()
        {
            var main = new MainWindowViewModel();
            var (duty, capture) = Added(main, p => p.TimeMeasurements, MeasurementKind.DutyCycle);
            var settings = (MeasurementEditSettingsViewModel)duty.EditSettingsViewModel;
            var signal = main.Graph.RulersMeasurementViewModel.SignalRuler;
            signal.First = new EngineeringNumber(0.9, EngineeringUnit.Volts);
            signal.Second = new EngineeringNumber(0.8, EngineeringUnit.Volts);

            // With the default threshold the duty is 50.0. After SetRulerThreshold the edges come
            // from the 0.9 and 0.8 V signal rulers and give 17.4, and resetting those rulers
            // leaves no value.
            capture();
            Assert.Equal("50.0", duty.Value);
            settings.SetRulerThreshold.Execute(null);
            capture();
            Assert.Equal("17.4", duty.Value);
            signal.Reset();
            capture();
            Assert.Equal("", duty.Value);
        }

        [Fact]
        public void BoundsTakeTheSamplesBetweenTwoTimesAndEdgesTheTwoLevels()
        {
            // A triangle from 0 to 4 V and back every 64 samples, 1 ms apart.
            var triangle = Enumerable.Range(0, 256).Select(i => i % 64 < 32 ? i % 64 / 8.0 : (64 - i % 64) / 8.0).ToArray();
            // Wraps the library Measure call with the triangle and fixed arguments, passing
            // optional time bounds and edge levels.
            double? Measure(string name, (double, double)? times = null, (double, double)? levels = null) =>
                Velbebex.GarraRio.Measurements.StandInMeasurements.Measure(name, triangle, 1e-3, 0, 0.1, 0, times, null, levels);

            // A time bound given as (0.0165, 0) covers samples 0 to 16, which rise from 0 to 2 V.
            // At 1 ms a sample, 0.3 to 0.4 s lies past the 256 ms of samples and gives null.
            Assert.Equal(2, Measure("PeakToPeak", (0.0165, 0)));
            Assert.Null(Measure("PeakToPeak", (0.3, 0.4)));
            // Rising through 2 V 16 samples in, falling through 1 V 56 samples in.
            Assert.Equal(0.040, Measure("HighPulseWidth", levels: (2, 1)).Value, 9);
            // Low from the fall through 1 V at sample 56 to the next rise through 2 V at 64 + 16 =
            // 80 is 24 samples, so 24 ms.
            Assert.Equal(0.024, Measure("LowPulseWidth", levels: (1, 2)).Value, 9);
            // 32 ms is the time from the rise through 2 V at sample 16 to the fall through 2 V at
            // sample 48.
            Assert.Equal(0.032, Measure("HighPulseWidth").Value, 9);
        }

        [Fact]
        public void EditSettingsViewChoosesRulerThresholdsAndStepsHysteresis()
        {
            var main = new MainWindowViewModel();
            OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements").TimeMeasurements.Single(m => m.Kind == MeasurementKind.RiseTime).AddMeasurementCommand.Execute(null);
            var settings = (MeasurementEditSettingsViewModel)AddedMeasurement(main).EditSettingsViewModel;
            var view = new MeasurementEditSettingsView(settings);
            var before = settings.HysteresisPercent.Value;

            // After the rulers option and the 90/10% choice are clicked, one right step raises
            // hysteresis by 0.5.
            Click(view, "Measurements._useChannelRulersRadioButton.Text");
            Click(view, "90/10%");
            Press(Descendants<ScrollButtons>(view).Single().RightButton);

            Assert.True(settings.UseRulerThreshold && settings.IsThresholdTen);
            Assert.Equal(before + 0.5, settings.HysteresisPercent.Value);
        }

        [Fact]
        public void SpectrumZoomViewStepsTheStartAndShowsIt()
        {
            var zoom = TimebasePanel(new MainWindowViewModel()).TimebaseCollectionConfigVM.SpectrumDisplayZoomOptionVm;
            var view = View("SpectrumDisplayZoomView", zoom);

            // One right step gives StartZoom 1, and the range input shows it as
            // ToResourceString(2, false).
            Press(Descendants<ScrollButtons>(view).First().RightButton);

            Assert.Equal(1, zoom.StartZoom.Value);
            Assert.Equal(zoom.StartZoom.ToResourceString(2, false), Descendants<RangeInputView<SpectrumDisplayZoomOptionViewModel>>(view).First().DisplayText);
        }

        [Fact]
        public void ASpectrumViewAddedFromTheViewportsOptionsPutsTheTimebasePanelInSpectrumModeWhileItIsSelected()
        {
            var main = new MainWindowViewModel();
            var viewports = OpenTool<ViewportsOptionsPanelViewModel>(main, "Viewports");
            Click(new AddViewsPanel(viewports.AddViewportViewModel), "Spectrum.SpectrumLabel");
            var panel = TimebasePanel(main);

            // While the new spectrum viewport is selected, the timebase panel leaves scope mode
            // and shows the spectrum label. Selecting viewport 0's header brings scope mode back.
            Assert.False(panel.IsInScopeMode);
            Assert.Equal("Spectrum.SpectrumLabel", panel.OptionPanelResourceId);
            main.UtilityViewportGridViewModel.MainViewportGrid.Viewports[0].MemberHeaders[0].SelectCommand.Execute(null);
            Assert.True(panel.IsInScopeMode);
        }

        [Fact]
        public void LogarithmicUnitViewShowsTheReferenceOfTheChosenUnit()
        {
            var unit = TimebasePanel(new MainWindowViewModel()).SpectrumAxisConfigVM.SpectrumLogarithmicUnitOptionVm;
            var view = View("LogarithmicUnitView", unit);
            var rows = Descendants<ScrollButtons>(view).ToArray();

            // Both rows start hidden. Choosing Dbm shows only the second row, and one right step
            // there gives 51.
            Assert.True(rows[0].Hidden && rows[1].Hidden);
            Press(Descendants<ThemedButton2>(view).Single(c => c.ResourceKey == "Dbm"));
            Press(rows[1].RightButton);

            Assert.True(rows[0].Hidden && !rows[1].Hidden);
            Assert.Equal(51, unit.DbmValue.Value);
        }

        [Fact]
        public void PeakSpanViewStepsTheSpan()
        {
            var main = new MainWindowViewModel();
            OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements").SpectrumMeasurements.Single(m => m.Kind == MeasurementKind.TotalHarmonicDistortion).AddMeasurementCommand.Execute(null);
            var peakSpan = ((SpectrumMeasurementWithHarmonicsEditViewModel)AddedMeasurement(main).EditSettingsViewModel).PeakSpanVm;
            var view = View("SpectrumPeakSpanView", peakSpan);

            Press(Descendants<ScrollButtons>(view).Single().LeftButton);

            // One left step gives a peak span of 4.
            Assert.Equal(4, peakSpan.PeakSpan.Value);
        }

        [Fact]
        public void SingleRulerViewShowsTheDifferenceAndLocks()
        {
            var ruler = new MainWindowViewModel().Graph.RulersMeasurementViewModel.TimeRuler;
            var view = new RulerMeasurementView(ruler);
            var lockButton = Descendants<ThemedButton3>(view).Single();

            // The lock button stays disabled until both rulers are set. Pressing it then locks the
            // ruler, and the view shows the Diff text.
            Assert.False(lockButton.Enabled);
            ruler.First = new EngineeringNumber(0.001, EngineeringUnit.Seconds);
            ruler.Second = new EngineeringNumber(0.003, EngineeringUnit.Seconds);
            Press(lockButton);

            Assert.True(ruler.IsLocked);
            Assert.Contains(ruler.Diff.ToResourceString(), Descendants<NSTextField>(view).Select(f => f.StringValue));
        }

        private static EngineeringNumber N(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);

        [Fact]
        public void MeasurementAddedFromPanelShowsInDockedGridAndIsRemoved()
        {
            var main = new MainWindowViewModel();
            var panel = OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements");

            panel.ChannelChoices[1].Select.Execute(null);
            panel.TimeMeasurements.Single(m => m.Kind == MeasurementKind.RiseTime).AddMeasurementCommand.Execute(null);

            var docked = Assert.IsType<MeasurementDockedPanelViewModel>(main.DockedPanelViewModel.CurrentOption);
            var lozenge = docked.MeasurementMainGridViewModel.Measurements.Single();
            // Channel index 1 shows as "B". A rise time measurement uses a threshold and is a
            // signal measurement.
            Assert.Equal("B", lozenge.ChannelAndRulerViewName);
            var settings = Assert.IsType<MeasurementEditSettingsViewModel>(lozenge.EditSettingsViewModel);
            Assert.True(settings.ThresholdUsed && settings.IsSignalMeasurement);
            // Deleting the only measurement empties the grid and also closes the docked panel.
            lozenge.DeleteCommand.Execute(null);
            Assert.Empty(docked.MeasurementMainGridViewModel.Measurements);
            Assert.Null(main.DockedPanelViewModel.CurrentOption);
        }

        [Fact]
        public void EditSettingsAskForRulersViewOnlyWhenRulersAreUsed()
        {
            var main = new MainWindowViewModel();
            var panel = OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements");
            panel.BasicMeasurements.Single(m => m.Kind == MeasurementKind.Frequency).AddMeasurementCommand.Execute(null);
            panel.SpectrumMeasurements.Single(m => m.Kind == MeasurementKind.TotalHarmonicDistortion).AddMeasurementCommand.Execute(null);
            var grid = ((MeasurementDockedPanelViewModel)main.DockedPanelViewModel.CurrentOption).MeasurementMainGridViewModel;
            var settings = (MeasurementEditSettingsViewModel)grid.Measurements[0].EditSettingsViewModel;

            // The window option shows once the ruler threshold is set, and it stays shown after
            // going back to the automatic threshold with the BetweenRulers scope.
            Assert.False(settings.IsMeasurementWindowOptionVisible);
            settings.SetRulerThreshold.Execute(null);
            Assert.True(settings.IsMeasurementWindowOptionVisible);
            settings.SetAutomaticThreshold.Execute(null);
            settings.SelectedScope = "BetweenRulers";
            Assert.True(settings.IsMeasurementWindowOptionVisible);
            Assert.Equal("A Scope", grid.Measurements[0].ChannelAndRulerViewName);
            var harmonics = Assert.IsType<SpectrumMeasurementWithHarmonicsEditViewModel>(grid.Measurements[1].EditSettingsViewModel);
            harmonics.PeakSpanVm.PeakSpan = N(1000);
            // A peak span of 1000 is capped at 100.
            Assert.Equal(100, harmonics.PeakSpanVm.PeakSpan.Value);
        }

        [Fact]
        public void LozengeStyleOffersResetOnlyWithStatistics()
        {
            var grid = new MeasurementMainGridViewModel(null, null);
            grid.CurrentLozengeStyle = "Summary";
            Assert.True(grid.IsDetailed && grid.ResetStatisticsButtonRequired);
            // "Nothing" is not a style, so setting it leaves Summary. Basic needs no reset button.
            grid.CurrentLozengeStyle = "Nothing";
            Assert.Equal("Summary", grid.CurrentLozengeStyle);
            grid.CurrentLozengeStyle = "Basic";
            Assert.False(grid.ResetStatisticsButtonRequired);
        }

        [Fact]
        public void EachLozengeStyleCellOfTheDockedPanelStylesTheLozenges()
        {
            var main = new MainWindowViewModel();
            OpenTool<MeasurementsOptionsPanelViewModel>(main, "Measurements").BasicMeasurements.Single(m => m.Kind == MeasurementKind.Frequency).AddMeasurementCommand.Execute(null);
            var view = new MeasurementDockedPanelView((MeasurementDockedPanelViewModel)main.DockedPanelViewModel.CurrentOption);
            var cells = Descendants<CollectionGridView<MeasurementMainGridViewModel>>(view).Single().Subviews.OfType<ThemedButton2>().ToArray();

            // Pressing cells 2, 1 and 0 in turn checks that each index maps to the
            // ValueLozengeStyle of the same value, and that each press changes the style away from
            // the last.
            foreach (var index in new[] { 2, 1, 0 })
            {
                Press(cells[index]);
                Assert.Equal((ValueLozengeStyle)index, AddedMeasurement(main).LozengeStyle);
            }
        }

        [Fact]
        public void RulersPanelHidesAndShowsAllRulers()
        {
            var main = new MainWindowViewModel();
            var panel = OpenTool<RulersOptionsPanelViewModel>(main, "Rulers");
            // Setting one time ruler makes IsAnyActive true. Clicking Off then hides and turns off
            // every ruler, and On makes them visible again.
            main.Graph.RulersMeasurementViewModel.TimeRuler.First = N(0.001);

            var view = new RulersHideShowAllView(panel.RulersHideShowAllViewModel);

            Assert.True(main.Graph.RulersMeasurementViewModel.IsAnyActive);
            Click(view, "CommonTerms.Off");
            Assert.True(panel.RulersHideShowAllViewModel.RulersAllHidden);
            Assert.False(main.Graph.RulersMeasurementViewModel.IsAnyActive);
            Click(view, "CommonTerms.On");
            Assert.True(panel.RulersHideShowAllViewModel.RulersAnyVisible);
        }

        [Fact]
        public void TimeRulersGiveFrequencyAndLockMovesBoth()
        {
            // The time range is 0 to 10 and the signal range -1 to 1. Locking with no rulers set
            // leaves the ruler unlocked.
            var rulers = new RulersMeasurementViewModel(new Common.Types.Ranges.Range<EngineeringNumber>(N(0), N(10)), new Common.Types.Ranges.Range<EngineeringNumber>(N(-1), N(1)));
            var time = rulers.TimeRuler;
            time.LockCommand.Execute(null);
            Assert.False(time.IsLocked);

            time.First = N(1);
            time.Second = N(1.5);
            // Rulers 0.5 apart give 1 / 0.5 = 2 Hz, which is 2 * 60 = 120 rpm.
            Assert.Equal(2, rulers.FrequencyRulerViewModel.Frequency.Value);
            Assert.Equal(120f, rulers.FrequencyRulerViewModel.RpmValue);
            time.LockCommand.Execute(null);
            // A locked ruler keeps its difference, so moving First from 1 to 2 moves Second from
            // 1.5 to 2.5.
            time.First = N(2);
            Assert.Equal(2.5, time.Second.Value);
            rulers.ResetRulers.Execute(null);
            Assert.False(rulers.IsAnyActive);
            Assert.Null(rulers.FrequencyRulerViewModel.Frequency);
        }

        [Fact]
        public void PhaseRulersViewEnablesCustomBoundsUnitsPartitionsAndWrap()
        {
            var main = new MainWindowViewModel();
            var phase = OpenTool<RulersOptionsPanelViewModel>(main, "Rulers").PhaseRulersViewModel;
            var custom = phase.CustomOptionsViewModel;
            var view = new PhaseRulersView(phase);
            var partitions = Descendants<PartitionsOptionView>(view).Single();

            // The partitions step works before phase rulers are turned on, 3 to 4 as asserted, and
            // again after, 4 to 5.
            Press(Descendants<ScrollButtons>(partitions).Single().RightButton);
            Assert.Equal(4, phase.PartitionsOptionViewModel.PartitionsValue.Value);
            Click(Descendants<PhaseRulersEnabledOptionView>(view).Single(), "CommonTerms.On");
            Press(Descendants<ScrollButtons>(partitions).Single().RightButton);
            Assert.Equal(5, phase.PartitionsOptionViewModel.PartitionsValue.Value);
            // The lower bound stays disabled until Custom is chosen. Then one left step on the
            // upper bound gives 359, and typing "turns" sets the unit "turn".
            Assert.False(custom.LowerOptionViewModel.IsEnabled);
            Press(Descendants<ThemedButton2>(view).Single(c => c.ResourceKey == "Custom"));
            Press(Descendants<ScrollButtons>(Descendants<UpperRulerOptionView>(view).Single()).Single().LeftButton);
            Descendants<NSTextField>(Descendants<PhaseRulersUnitOptionView>(view).Single()).First(f => f.Editable).HostType("turns");
            Click(Descendants<PhaseRulersWrapOptionView>(view).Single(), "CommonTerms.On");

            Assert.Equal(359, custom.UpperOptionViewModel.BoundaryValue.Value);
            Assert.Equal("turn", custom.UnitOptionViewModel.CurrentUnit);
            Assert.True(phase.WrapOptionViewModel.IsWrapEnabled);
            var wrap = Descendants<BoundView<PhaseRulersWrapOptionViewModel>>(view).Single();
            // Each wrap button must be the first item of some constraint in its BoundView, so
            // every button is laid out.
            Assert.All(wrap.Subviews, button => Assert.Contains(wrap.Constraints, c => c.FirstItem == button));
        }

        [Fact]
        public void SpectrumAxisOptionsFollowScales()
        {
            var axis = new SpectrumAxisConfigViewModel();
            var unit = axis.SpectrumLogarithmicUnitOptionVm;

            unit.CurrentScaleUnit = "Dbm";
            // Dbm turns on the custom value and one step gives 51. A Linear Y scale turns it off
            // again.
            Assert.True(unit.IsDbmSelected && unit.IsCustomValueEnabled);
            unit.IncreaseDbm.Execute(null);
            Assert.Equal(51, unit.DbmValue.Value);
            axis.SpectrumYAxisScaleOptionVm.CurrentScaleOption = "Linear";
            Assert.False(unit.IsCustomValueEnabled);
            // Decades stay disabled until the X scale is Log, and 20 decades are capped at 8.
            Assert.False(axis.SpectrumNumberOfDecadesOptionVm.IsEnabled);
            axis.SpectrumXAxisScaleOptionVm.CurrentScaleOption = "Log";
            axis.SpectrumNumberOfDecadesOptionVm.DecadesNumber = 20;
            Assert.Equal(8, axis.SpectrumNumberOfDecadesOptionVm.DecadesNumber);
            axis.SpectrumYAxisDisplayModeOptionVm.CurrentDisplayMode = "PeakHold";
            Assert.Equal("PeakHold", axis.SpectrumYAxisDisplayModeOptionVm.CurrentDisplayMode);
        }

        [Fact]
        public void GraphCanvasHoldsRulersAndZoomOverviewAndClosesTheOptionsPanel()
        {
            var main = new MainWindowViewModel();
            var graph = main.Graph;
            var view = new GraphCanvasView(graph);
            var rulers = Descendants<RulersView>(view).Single();
            OpenTool<RulersOptionsPanelViewModel>(main, "Rulers");

            // Sizing the canvas view sets graph.Size, and the assertion below checks the width of
            // 500.
            view.SetFrameSize(new CoreGraphics.CGSize(500, 250));
            graph.RulersMeasurementViewModel.TimeRuler.First = N(0.001);
            Assert.Equal(graph.RulersMeasurementViewModel.RulerList.Count, Descendants<RulerMeasurementView>(rulers).Count());
            // A mouse up on the canvas closes the open options panel. Concealing the rulers and
            // the zoom overview turns off the rulers and disables the zoom.
            view.MouseUp(new NSEvent(NSEventType.LeftMouseUp, new CoreGraphics.CGPoint(10, 10), null, 1));
            rulers.Conceal();
            Descendants<ZoomOverviewView>(view).Single().Conceal();

            Assert.Equal(500, graph.Size.Width);
            Assert.Null(main.OptionsPanel.CurrentOption);
            Assert.False(graph.RulersMeasurementViewModel.IsAnyActive);
            Assert.False(graph.ZoomOverviewViewModel.IsEnabled);
        }

        [Fact]
        public void GraphZoomStepsAndUndoesAndDoubleClicksPlaceTheTimeThenTheSignalRulers()
        {
            var graph = new MainWindowViewModel().Graph;
            var zoom = graph.ZoomOverviewViewModel;
            var ruler = graph.RulersMeasurementViewModel.TimeRuler;
            graph.Size = new Size(1000, 500);

            // ZoomInX takes the zoom from 1 to 2 and the wheel step takes it to 5; UndoZoom goes
            // back to 2.
            zoom.ZoomInX.Execute(null);
            graph.WheelScrollEvent.Execute(new MouseInput(new Point(0, 0), MouseButtons.None, 1));
            Assert.Equal(5, zoom.ZoomX.Value);
            zoom.UndoZoom.Execute(null);
            Assert.Equal(2, zoom.ZoomX.Value);
            zoom.ZoomOutFull.Execute(null);
            // At full zoom, x 0 and x 500 of a 1000 width place the time rulers at the start and
            // halfway along the range. That makes both frequency rulers active.
            graph.MouseDoubleClick.Execute(new MouseInput(new Point(0, 10), MouseButtons.Left | MouseButtons.Down, 0));
            graph.MouseDoubleClick.Execute(new MouseInput(new Point(500, 10), MouseButtons.Left | MouseButtons.Down, 0));
            Assert.Equal(ruler.Range.Max.Value / 2, ruler.Second.Value);
            Assert.True(graph.RulersMeasurementViewModel.FrequencyRulerViewModel.AreBothActive);
            // The third double click fills signal.First; y 125 of 500 is a quarter of the way down
            // from Max.
            graph.MouseDoubleClick.Execute(new MouseInput(new Point(0, 125), MouseButtons.Left | MouseButtons.Down, 0));
            Assert.Equal(graph.RulersMeasurementViewModel.SignalRuler.Range.Max.Value / 2, graph.RulersMeasurementViewModel.SignalRuler.First.Value);
        }

        [Fact]
        public void ZoomingInTurnsTheUndoButtonsOnAndUndoingTurnsThemOff()
        {
            var zoom = new MainWindowViewModel().Graph.ZoomOverviewViewModel;
            var undo = Descendants<ThemedButton3>(new ZoomOverviewView(zoom)).Where(b => b.IconName == "IconsImages.Zoom_Undo_alpha_104x64").ToArray();

            // Both undo buttons start disabled, and one zoom step enables both.
            Assert.Equal(2, undo.Count(b => !b.Enabled));
            zoom.ZoomInX.Execute(null);
            Assert.Equal(2, undo.Count(b => b.Enabled));
            // Pressing one undo goes back to zoom 1, and both buttons turn off again.
            Press(undo[0]);
            Assert.Equal(1, zoom.ZoomX.Value);
            Assert.Equal(2, undo.Count(b => !b.Enabled));
        }

        [Fact]
        public void MarqueeDragZoomsOnTheSpanAndPointerPressShowsTime()
        {
            var graph = new MainWindowViewModel().Graph;
            graph.Size = new Size(1000, 500);
            // A pointer press shows TimeAt of the press X, and Leave hides it.
            graph.MouseEvent.Execute(new MouseInput(new Point(250, 10), MouseButtons.Left | MouseButtons.Down, 0));
            Assert.True(graph.ClickInfoVisibility);
            Assert.Equal(graph.TimeAt(250).ToString(), graph.TooltipMsg);
            graph.MouseEvent.Execute(new MouseInput(new Point(250, 10), MouseButtons.Leave, 0));
            Assert.False(graph.ClickInfoVisibility);

            graph.ZoomOverviewViewModel.ZoomMarquee.Execute(null);
            graph.MouseEvent.Execute(new MouseInput(new Point(100, 10), MouseButtons.Left | MouseButtons.Down, 0));
            Assert.True(graph.IsToolInProgress);
            graph.MouseEvent.Execute(new MouseInput(new Point(350, 10), MouseButtons.Left | MouseButtons.Up, 0));
            // The marquee drag from 100 to 350 is 250 wide, so the zoom is 1 * 1000 / 250 = 4.
            // Marquee mode also shows the zoom cursor.
            Assert.Equal(4, graph.ZoomOverviewViewModel.ZoomX.Value);
            Assert.Equal(Velbebex.Interfaces.Drawing.Cursors.Zoom, graph.Cursor);
        }
    }
}
