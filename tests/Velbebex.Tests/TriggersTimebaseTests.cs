/*
 * Tests for the trigger, timebase and waveform buffer views and view models. Views are built
 * around their view models and driven by synthetic mouse clicks on buttons found through
 * ViewTree.Tree; the resulting state is then read back from the view models and toolbars. Some
 * tests build a whole MainWindowViewModel, while others wrap a TriggerModel directly in a
 * TriggerOptionsPanelViewModel. The capture tests run a background capture and poll its buffer
 * list with short sleeps. The constructor runs before each test and registers view services and a
 * view locator only when they are missing, so registrations left by other tests in the same
 * container are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using AppKit;
using SerialDecodingViews;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Capture;
using Velbebex.GarraRio.Triggers;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.ViewModels.WaveformNavigator;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// Runs in the same xUnit collection as ShellTests, which means it never runs in parallel with
    /// tests that share the process-wide container.
    /// </summary>
    [Collection("Host")]
    public class TriggersTimebaseTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for each test, so these checks run before every test.
        /// </summary>
        public TriggersTimebaseTests()
        {
            ViewServices.RegisterMissing();
            var container = VelbebexIoC.Default;
            // The locator is registered only if nothing is registered yet, and PreCreateInstance
            // creates it at registration.
            if (!container.IsRegistered<Velbebex.MVVM.ViewLocation.IViewLocator>())
                container.Register<Velbebex.MVVM.ViewLocation.IViewLocator, Velbebex.MVVM.ViewLocation.ViewLocator>().PreCreateInstance();
        }

        /// <summary>
        /// A click is sent as a mouse down followed by a mouse up, with no event object.
        /// </summary>
        private static void Click(NSButton button)
        {
            button.MouseDown(null);
            button.MouseUp(null);
        }

        private static void Click(NSView root, string title)
        {
            // Matches either the title or the string value; First throws if no button in the tree
            // matches.
            Click(Tree(root).OfType<NSButton>().First(b => b.Title == title || b.StringValue == title));
        }

        /// <summary>
        /// Single throws unless exactly one toolbar of type T is in the tray.
        /// </summary>
        private static T Toolbar<T>(MainWindowViewModel main) => main.ToolbarTray.Toolbars.OfType<T>().Single();

        [Fact]
        public void TriggerToolbarOpensTriggerPanel()
        {
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<TriggerOptionsToolbarViewModel>(main);
            var view = new TriggerOptionsToolbar(toolbar);

            // The exact type check picks the first plain NSButton and skips subclasses such as
            // ThemedButton3.
            Click(Tree(view).OfType<NSButton>().First(b => b.GetType() == typeof(NSButton)));

            Assert.IsType<TriggerOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
            Assert.True(toolbar.IsPanelOpen);
        }

        [Fact]
        public void ModeDirectionAndConditionViewsChangeTheTrigger()
        {
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<TriggerOptionsToolbarViewModel>(main);
            var panel = (TriggerOptionsPanelViewModel)toolbar.Panel;

            // With the trigger off, the direction grid starts inactive.
            Click(new TriggerModeView(panel.TriggerModeVM), "Toolbars.TriggerMode.None");
            // While the mode is None, the direction grid must be inactive.
            Assert.False(Tree(new TriggerDirectionView(panel.TriggerDirectionVM)).OfType<CollectionGridView<TriggerDirectionViewModel>>().Single().IsActive);
            Click(new TriggerModeView(panel.TriggerModeVM), "Toolbars.TriggerMode.Single");
            // The views are rebuilt for each click, so each click goes through a new view bound to
            // the same view model.
            Click(new TriggerDirectionView(panel.TriggerDirectionVM), "Toolbars.Triggering.Direction.Falling");

            Assert.Equal(TriggerMode.Single, toolbar.Mode);
            Assert.Equal(ReactiveTriggerThresholdDirection.Falling, toolbar.Direction);
            // The condition view stays hidden after these mode and direction changes.
            Assert.False(panel.ConditionViewVisible);
        }

        [Fact]
        public void TriggerTypeWindowPicksATypeAndCloses()
        {
            var main = new MainWindowViewModel();
            var panel = (TriggerOptionsPanelViewModel)Toolbar<TriggerOptionsToolbarViewModel>(main).Panel;
            // While registered, PickingDialogs receives the dialog request raised by the Change
            // Type button.
            VelbebexIoC.Default.Register<Velbebex.MVVM.DialogService.IDialogService, PickingDialogs>();
            try
            {
                Click(new TriggerTypeView(panel.TriggerTypeVM), "Triggers.ChangeType");
            }
            finally
            {
                // Removed in finally, so it is unregistered even when the click throws.
                VelbebexIoC.Default.UnRegister<PickingDialogs>();
            }

            Assert.Equal("Window", panel.TriggerTypeVM.CurrentTrigger);
            // The window must already be hidden once the type has been picked.
            Assert.False(PickingDialogs.Shown.IsVisible);
            Assert.True(panel.Threshold2ViewVisible);
            // Picking Window changes the offered directions to Enter, Exit and EnterOrExit, in
            // that order.
            Assert.Equal(new[] { "Enter", "Exit", "EnterOrExit" }, panel.TriggerDirectionVM.AvailableDirectionCollection);
        }

        [Fact]
        public void SourceAndPreTriggerViewsChangeTheTrigger()
        {
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<TriggerOptionsToolbarViewModel>(main);
            var panel = (TriggerOptionsPanelViewModel)toolbar.Panel;
            var preTrigger = new PreTriggerView(panel.TriggerPreTriggerVM);

            // Source B is selected through its command, not through a view.
            panel.TriggerAnalogSourceVM.TriggerSources.Single(s => s.Name == "B").Select.Execute(null);
            // A single step up on the first stepper of the pre-trigger view gives an offset of 55.
            Click(Tree(preTrigger).OfType<StepperView>().First().RightButton);

            Assert.Equal("B", toolbar.Source);
            Assert.Equal(55, toolbar.Offset.Value);
        }

        [Fact]
        public void PulseConditionsShowTheSecondPulseTimeOnlyForRanges()
        {
            // The type is set after the panel is built, so each visibility flag checked below has
            // to follow changes to the model.
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            model.Type = TriggerType.PulseWidth;

            // An InRange condition shows the second pulse time and a pulse source in place of the
            // analog source.
            Click(new TriggerConditionView(panel.TriggerConditionVM), "Toolbars.Triggering.PwqType.InRange");

            Assert.True(panel.PulseTimeVisible);
            Assert.True(panel.PulseTime2ViewVisible);
            Assert.True(panel.PulseSourceVisible);
            Assert.False(panel.AnalogSourceVisible);
        }

        [Fact]
        public void SecondPulseTimeShowsItsCaptionOnlyForRanges()
        {
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            model.Type = TriggerType.PulseWidth;
            var caption = new PulseTimeTriggerView(panel.TriggerPulseTime2VM).Subviews.OfType<ThemedTextField2>().Single();
            // Read while the model's condition is still its initial one, before InRange is set.
            var hiddenForGreaterThan = caption.Hidden;

            model.Condition = PulseWidthType.InRange;

            Assert.True(hiddenForGreaterThan);
            Assert.False(caption.Hidden);
        }

        [Fact]
        public void FirstPulseTimeCaptionStopsFollowingTheTriggerOnceItsViewIsDisposed()
        {
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            model.Type = TriggerType.PulseWidth;
            var view = new TriggerPulseTimeView(panel.TriggerPulseTime1VM);
            var caption = view.Subviews.OfType<ThemedTextField2>().Single();
            // The caption is read before the view is disposed.
            var shown = caption.StringValue;

            view.Dispose();
            // The condition changes after Dispose, and the caption must not change with it.
            model.Condition = PulseWidthType.InRange;

            Assert.Equal("Triggers.Time", shown);
            Assert.Equal(shown, caption.StringValue);
        }

        [Fact]
        public void TriggerOffHidesTheSettingsAndStopsStepping()
        {
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            // The mode is turned off before any step is attempted.
            model.Mode = TriggerMode.None;

            // Stepping with the trigger off must leave the threshold at 0.
            panel.TriggerThreshold1VM.NextThreshold.Execute(null);

            Assert.False(panel.ThresholdViewVisible);
            Assert.Equal(0, panel.TriggerThreshold1VM.Threshold1.Value);
            // With the mode off, the time delay view model sees the type as None.
            Assert.Equal(TriggerType.None, panel.TriggerTimeDelayVM.TriggerType);
        }

        /// <summary>
        /// Steps up using the right button of the first stepper found in the view.
        /// </summary>
        private static void StepUp(NSView view) => Click(Tree(view).OfType<StepperView>().First().RightButton);

        [Fact]
        public void WindowThresholdsAndHysteresisStepThroughTheirEditors()
        {
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            // The second threshold's editor applies to the Window type, so the type is set first.
            model.Type = TriggerType.Window;

            StepUp(new ThresholdTriggerView(panel.TriggerThreshold1VM));
            StepUp(new TriggerThreshold2View(panel.TriggerThreshold2VM));
            var hysteresis = new TriggerHysteresisEditor(panel.TriggerHysteresisVM);
            StepUp(hysteresis);

            Assert.Equal(0.2, panel.TriggerThreshold1VM.Threshold1.Value, 9);
            Assert.Equal(1.2, panel.TriggerThreshold2VM.Threshold2.Value, 9);
            Assert.Equal(2, panel.TriggerHysteresisVM.Hysteresis.Value, 9);
            // The hysteresis text field must show the stepped value formatted with one decimal
            // place.
            Assert.Equal("2.0", Tree(hysteresis).OfType<RangeInputView<TriggerHysteresisViewModel>>().Single().Text);
        }

        [Fact]
        public void TimeDelayAndPulseTimesStepThroughTheirEditors()
        {
            var model = new TriggerModel(new StandInTrigger());
            var panel = new TriggerOptionsPanelViewModel(model);
            model.Type = TriggerType.PulseWidth;
            // InRange is set so that the second pulse time is in use.
            model.Condition = PulseWidthType.InRange;

            StepUp(new TriggerTimeDelayView2(panel.TriggerTimeDelayVM));
            StepUp(new TriggerPulseTimeView(panel.TriggerPulseTime1VM));
            StepUp(new PulseTimeTriggerView(panel.TriggerPulseTime2VM));

            // One step up is expected to give 1 µs for the delay, 2 ms for the first pulse time
            // and 5 ms for the second, each checked to 12 decimal places.
            Assert.Equal(1e-6, panel.TriggerTimeDelayVM.TimeDelay.Value, 12);
            Assert.Equal(2e-3, panel.TriggerPulseTime1VM.PulseTime.Value, 12);
            Assert.Equal(5e-3, panel.TriggerPulseTime2VM.PulseTime.Value, 12);
        }

        [Fact]
        public void ThresholdsStepAndStayWithinTheInputRange()
        {
            var model = new TriggerModel(new StandInTrigger());
            var threshold = new TriggerOptionsPanelViewModel(model).TriggerThreshold1VM;

            threshold.NextThreshold.Execute(null);
            var stepped = threshold.Threshold1.Value;
            // 50 V is above the input range, so the value is held at 20.
            threshold.Threshold1 = new EngineeringNumber(50, EngineeringUnit.Volts);

            Assert.Equal(0.2, stepped, 9);
            Assert.Equal(20, threshold.Threshold1.Value);
        }

        [Fact]
        public void TimesStepInOneTwoFiveStepsDownToZero()
        {
            // Steps follow a 1-2-5 sequence: 1 ms up gives 2 ms, and 5 ms up gives 10 ms, the next
            // decade.
            Assert.Equal(2e-3, OneTwoFiveSteps.Step(1e-3, 1e-6, 1), 12);
            Assert.Equal(10e-3, OneTwoFiveSteps.Step(5e-3, 1e-6, 1), 12);
            // Stepping down from 5 ms gives 2 ms.
            Assert.Equal(2e-3, OneTwoFiveSteps.Step(5e-3, 1e-6, -1), 12);
            // With 1e-6 as the second argument, a step down from 1e-6 gives 0 instead of stopping.
            Assert.Equal(0, OneTwoFiveSteps.Step(1e-6, 1e-6, -1));
        }

        [Fact]
        public void TimebaseToolbarStepsTheTimebaseAndOpensItsPanel()
        {
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<TimebaseToolbarViewModel>(main);
            var view = new TimebaseToolbar(toolbar);
            var before = toolbar.Current.Value;

            // The stepper's right button doubles the timebase, as the first assert checks.
            Click(view.RightButton);
            // The panel button is the untitled button that is not a ThemedButton3.
            Click(Tree(view).OfType<NSButton>().First(b => b.Title == string.Empty && !(b is ThemedButton3)));

            Assert.Equal(before * 2, toolbar.Current.Value, 12);
            // Ten divisions divided by the sample count must equal the sample interval; for
            // example, 1 ms a division with 10000 samples gives 1e-6 s, which is a 1 MHz sample
            // rate.
            Assert.Equal(toolbar.Current.Value * 10 / toolbar.SampleQuantity, 1 / toolbar.SampleRate.Value, 12);
            Assert.IsType<TimebaseOptionsPanelViewModel>(main.OptionsPanel.CurrentOption);
        }

        [Fact]
        public void TimebaseFieldPicksItsCollectionTime()
        {
            var main = new MainWindowViewModel();
            var panel = (TimebaseOptionsPanelViewModel)Toolbar<TimebaseToolbarViewModel>(main).Panel;
            var config = panel.TimebaseCollectionConfigVM;
            // The last collection time offered is expected to be 1 ks.
            var choice = config.Choices.Last();

            Click(new TimebaseConfigField(choice, config));

            Assert.Equal(choice, config.Current);
            Assert.Equal("1", choice.GetValueString(0));
            Assert.Equal("ks", choice.JustUnitsToResourceString());
            // Return125Index of the choices is expected to be 3.
            Assert.Equal(3, config.Choices.Return125Index());
        }

        [Fact]
        public void SampleIntervalAndStreamingTransitionFollowTheTimebase()
        {
            var main = new MainWindowViewModel();
            var panel = (TimebaseOptionsPanelViewModel)Toolbar<TimebaseToolbarViewModel>(main).Panel;
            var samples = panel.TimebaseSampleConfigVM;
            var info = panel.TimebaseCollectionConfigVM.TimebaseCurrentSettingsInfoVm;
            var transition = new StreamTransitionView(samples.StreamingTransitionVM);
            var before = samples.StreamingTransitionVM.SelectedValue.Value;

            // One step up on the streaming transition doubles its value.
            Click(Tree(transition).OfType<StepperView>().First().RightButton);
            samples.NextSamples.Execute(null);

            Assert.Equal(before * 2, samples.StreamingTransitionVM.SelectedValue.Value, 12);
            Assert.Equal(20000, samples.Samples.Value);
            // 10 ms over 20000 samples gives a 5e-7 s interval, checked to 15 decimal places.
            Assert.Equal(10e-3 / 20000, info.SampleInterval.Value, 15);
        }

        [Fact]
        public void WindowFunctionViewShowsTheFunctionPickedAndRefusesOneNotOffered()
        {
            var main = new MainWindowViewModel();
            var option = ((TimebaseOptionsPanelViewModel)Toolbar<TimebaseToolbarViewModel>(main).Panel).TimebaseSampleConfigVM.SpectrumWindowFunctionOptionVM;
            var button = Tree(new SpectrumWindowFunctionView(option)).OfType<AutoCompleteButton>().Single();

            // Index 3 of the item list is expected to be Hamming.
            option.SelectedItem = option.ItemSource[3];

            Assert.Equal("Hamming", button.Title);
            // An item that is not in the list is refused, so the button keeps showing Hamming.
            option.SelectedItem = new Velbebex.Services.AutoCompleteListBox.AutoCompleteListBoxListItem("Other");
            Assert.Equal("Hamming", button.Title);
        }

        [Fact]
        public void SamplingTabStepsTheSamples()
        {
            var main = new MainWindowViewModel();
            var panel = (TimebaseOptionsPanelViewModel)Toolbar<TimebaseToolbarViewModel>(main).Panel;
            var view = new TimebaseSampleConfigView(panel.TimebaseSampleConfigVM);

            // One step down on the samples stepper is expected to leave 5000 samples.
            Click(Tree(view).OfType<StepperView>().First().LeftButton);

            Assert.Equal(5000, Toolbar<TimebaseToolbarViewModel>(main).SampleQuantity);
        }

        [Fact]
        public void CaptureButtonStartsAndStopsCapturing()
        {
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<CapturePlaybackToolbarViewModel>(main);
            var view = new CapturePlaybackToolbarView(toolbar);
            // The host forwards a click on it to its button's action.
            var button = Tree(view).OfType<NSButton>().First();

            // The first click starts the capture and the second stops it; the running state is
            // read between them.
            button.PerformClick(view);
            var running = toolbar.IsRunning;
            button.PerformClick(view);

            Assert.True(running);
            Assert.False(toolbar.IsRunning);
            // Stopping must leave at least one buffer for the buffer toolbar to count.
            Assert.True(Toolbar<WaveformBufferToolbarViewModel>(main).NumberElements >= 1);
            // Disposed at the end of the test.
            main.Dispose();
        }

        [Fact]
        public void BufferToolbarStepsThroughStoppedBuffers()
        {
            // A 1 ms interval fills the buffer list quickly enough for the loop below.
            var capture = new StandInCapture { Interval = TimeSpan.FromMilliseconds(1) };
            var buffers = new WaveformBufferModel(capture);
            var panel = new WaveformNavigatorOptionsPanelViewModel(new ThumbnailSizeViewModel(), new CaptureTimeVisibilityOptionViewModel(), new MaxBuffersViewModel(capture));
            var toolbar = new WaveformBufferToolbarViewModel(buffers, new OptionsPanelViewModel(), panel);
            var view = new WaveformBufferToolbarView(toolbar);
            capture.Start();
            while (capture.Buffers.Count < 3)
                System.Threading.Thread.Sleep(5);
            // Stepping back through buffers must be disabled while the capture is running.
            var whileRunning = toolbar.Previous.CanExecute(null);
            capture.Stop();
            // The 20 ms pause lets the stop reach the toolbar before its index is read.
            System.Threading.Thread.Sleep(20);
            var newest = toolbar.CurrentIndex;

            Click(Tree(view).OfType<StepperView>().First().LeftButton);

            Assert.False(whileRunning);
            // Right after the stop, the current index equals the buffer count, so it points at the
            // newest buffer.
            Assert.Equal(toolbar.NumberElements, newest);
            // One step left moves back by exactly one buffer.
            Assert.Equal(newest - 1, toolbar.CurrentIndex);
        }

        [Fact]
        public void CaptureKeepsOnlyTheMostRecentBuffers()
        {
            var capture = new StandInCapture { Interval = TimeSpan.FromMilliseconds(1) };
            capture.MaxBuffers = 3;
            capture.Start();
            // Waiting until the newest buffer number reaches at least 5 means older buffers must
            // already have been dropped to stay within the limit of 3.
            while (capture.Buffers.Count < 3 || capture.Buffers[^1].Number < 5)
                System.Threading.Thread.Sleep(5);
            capture.Stop();

            var numbers = capture.Buffers.Select(b => b.Number).ToArray();
            Assert.Equal(3, numbers.Length);
            // The three numbers kept are consecutive; for example 4, 5, 6 equals Range(4, 3).
            Assert.Equal(Enumerable.Range(numbers[0], 3), numbers);
        }

        [Fact]
        public void NavigatorPanelSetsThumbnailSizeAndCaptureTimes()
        {
            var main = new MainWindowViewModel();
            var panel = (WaveformNavigatorOptionsPanelViewModel)Toolbar<WaveformBufferToolbarViewModel>(main).Panel;

            Click(new ThumbnailSizeView(panel.ThumbnailSizeViewModel), "Large");
            Click(new CaptureTimeOptionView(panel.CaptureTimeVisibilityOptionViewModel), "CommonTerms.Off");
            StepUp(new MaxBuffersView(panel.MaxBuffersViewModel));

            Assert.Equal(Velbebex.Common.Types.WaveformNavigator.ThumbnailSize.Large, main.ThumbnailViewer.ThumbnailSizeName);
            Assert.True(panel.CaptureTimeVisibilityOptionViewModel.IsCaptureTimeOff);
            // One step up on the buffer limit gives 50.
            Assert.Equal(50, panel.MaxBuffersViewModel.MaxBuffers.Value);
        }

        [Fact]
        public void NavigatorPanelShowsTheViewerAskingRoomForTheThumbnailSize()
        {
            // Registers the viewer view so that the member body below can create one.
            VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>().Register<ThumbnailViewerViewModel, ThumbnailViewerView>();
            var main = new MainWindowViewModel();
            var toolbar = Toolbar<WaveformBufferToolbarViewModel>(main);
            var panel = (WaveformNavigatorOptionsPanelViewModel)toolbar.Panel;
            // Opening the panel puts the thumbnail viewer member into the utility viewport grid,
            // where Single finds exactly one.
            toolbar.ShowPanel.Execute(null);
            var member = main.UtilityViewportGridViewModel.ViewportGrid.Viewports.SelectMany(v => v.MemberHeaders).OfType<Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberHeaderViewModel>().Single();
            var body = new ThumbnailMemberBody((Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberBodyViewModel)member.Body);
            // The viewer is given a 480 × 640 frame before the size is changed.
            Tree(body).OfType<ThumbnailViewerView>().Single().SetFrameSize(new CoreGraphics.CGSize(480, 640));

            Click(new ThumbnailSizeView(panel.ThumbnailSizeViewModel), "Large");

            // At that frame size, Large gives 240 × 160 thumbnails and a ratio of 0.25.
            Assert.Equal(new Velbebex.Common.Types.Drawing.Size(240, 160), main.ThumbnailViewer.ThumbnailSize);
            Assert.Equal(0.25, main.ThumbnailViewer.Ratio);
        }

        [Fact]
        public void ThumbnailSelectsItsBufferAndDrawsItsWaveform()
        {
            // A one-hour interval means starting and stopping yields the single buffer that Single
            // expects.
            var capture = new StandInCapture { Interval = TimeSpan.FromHours(1) };
            var buffers = new WaveformBufferModel(capture);
            var viewer = new ThumbnailViewerViewModel(buffers, new ThumbnailSizeViewModel(), new CaptureTimeVisibilityOptionViewModel());
            capture.Start();
            capture.Stop();
            var thumbnail = viewer.Buffers.Single();
            var view = new WaveformThumbnailView(thumbnail);

            // The view needs a frame size before it can draw its image.
            view.SetFrameSize(new CoreGraphics.CGSize(24, 16));
            view.MouseUp(null);

            Assert.True(thumbnail.Selected);
            Assert.Equal(0, viewer.SelectedBufferIndex);
            // 24 × 4 = 96 bytes of the image are expected to equal 255.
            Assert.Equal(24 * 4, thumbnail.Image.GetPixelData().Count(b => b == 255));
        }

        /// <summary>
        /// Shows the trigger type window as the program would and picks its Window type.
        /// </summary>
        private class PickingDialogs : Velbebex.MVVM.DialogService.IDialogService
        {
            /// <summary>
            /// Static, so that the test can check the window after the dialog service has returned.
            /// </summary>
            public static NSWindow Shown;

            /// <summary>
            /// Show is handled the same way as ShowModal.
            /// </summary>
            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);

            public Velbebex.MVVM.DialogService.Result ShowModal(ViewModelBase viewModel)
            {
                // Registers the item view that the trigger type window lists.
                VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>().Register<TriggerTypeSelectionItemViewModel, TriggerItemPanel>();
                var window = Shown = new TriggerTypeWindow((TriggerTypeSelectionOptionViewModel)viewModel);
                window.MakeKeyAndOrderFront(null);
                Click(window.ContentView, "Triggers.Types.Window");
                // Returns OK after the Window type has been clicked.
                return Velbebex.MVVM.DialogService.Result.OK;
            }
        }
    }
}
