/*
 * Tests each part of a channel's options panel through its view models: the vertical, display and
 * DSP tabs, the toolbar range steps, frequency counting, zero offset and the probe lists. Each
 * test builds a fresh main window, opens one channel's panel, runs commands, and then checks the
 * channel group it belongs to. The zero offset tests register RecordingDialogs by type with the
 * IoC container through UseDialogs. Each dialog shown goes to a static callback, which records it
 * and answers it as that test chooses, so flows that ask for confirmation run through without a
 * user. Dispose unregisters the recorder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace Velbebex.Tests
{
    /// <summary>
    /// Tests in one collection run one at a time, so the static RecordingDialogs.Answer and the
    /// shared IoC registration belong to one test at a time.
    /// </summary>
    [Collection("Host")]
    public class ChannelsTests : IDisposable
    {
        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<RecordingDialogs>();
        }

        /// <summary>
        /// Opens the panel of the channel at the given index. Index 0 is channel A and index 1 is
        /// channel B, as the first test checks.
        /// </summary>
        private static (MainWindowViewModel Main, ChannelGroupViewModel Group, ChannelOptionsPanelViewModel Panel) OpenChannel(int index = 0)
        {
            var main = new MainWindowViewModel();
            var group = main.PropertiesSheet.ChannelList[index].ChannelGroupViewModel;
            group.ShowPanel.Execute(null);
            return (main, group, Assert.IsType<ChannelOptionsPanelViewModel>(main.OptionsPanel.CurrentOption));
        }

        [Fact]
        public void ChannelGroupOpensItsOptionsPanel()
        {
            var (main, group, panel) = OpenChannel(1);

            Assert.Equal(4, main.PropertiesSheet.ChannelList.Count);
            Assert.Equal("B", panel.ChannelName);
            Assert.True(group.IsPanelOpen);
            // Closing the options panel clears IsPanelOpen on the group that opened it.
            main.OptionsPanel.Close.Execute(null);
            Assert.False(group.IsPanelOpen);
        }

        [Fact]
        public void VerticalTabChangesRangeCouplingEnablingAndInversion()
        {
            var (_, group, panel) = OpenChannel();
            var tab = panel.VerticalTabViewModel;

            // Range entry 3 has a top of 0.1.
            tab.RangeOptionsViewModel.RangeList[3].SelectRange.Execute(null);
            // The test expects the coupling text Choice0 to be taken and AC not to be, so the
            // group keeps Choice0.
            tab.CouplingOptionViewModel.Coupling = "Choice0";
            tab.CouplingOptionViewModel.Coupling = "AC";
            tab.InvertOptionViewModel.On.Execute(null);
            tab.EnabledViewModel.SetAuto.Execute(null);

            Assert.Equal(3, tab.RangeOptionsViewModel.Index);
            Assert.True(tab.RangeOptionsViewModel.RangeList[3].Selected);
            Assert.Equal(0.1, group.CurrentRange.Max.Value);
            Assert.Equal(Coupling.Choice0, group.Coupling);
            Assert.True(group.IsDataInverted);
            Assert.True(tab.EnabledViewModel.IsAuto);
            // Turning the channel off disables it and hides the coupling option.
            tab.EnabledViewModel.SetOff.Execute(null);
            Assert.False(group.IsEnabled);
            Assert.False(tab.CouplingOptionViewModel.IsAvailable);
        }

        [Fact]
        public void DisplayTabChangesNameAndColour()
        {
            var (_, group, panel) = OpenChannel();
            var names = new List<string>();
            // Records the name of each property change the panel reports, so the test can see that
            // ChannelName changed.
            panel.WhenPropertyChanged.Subscribe(names.Add);

            // The name is trimmed to Pressure. The blank entry that follows is not kept; the group
            // still reads Pressure.
            panel.DisplayTabViewModel.ChannelNameViewModel.Name = " Pressure ";
            panel.DisplayTabViewModel.ChannelNameViewModel.Name = "";
            panel.DisplayTabViewModel.ChannelColourViewModel.Colour = Common.Types.Drawing.Color.FromArgb(255, 1, 2, 3);

            Assert.Equal("Pressure", group.ChannelName);
            Assert.Contains(nameof(ChannelOptionsPanelViewModel.ChannelName), names);
            Assert.Equal(3, group.Color.B);
        }

        [Fact]
        public void ToolbarStepsRangeWithinTheDeviceRanges()
        {
            var (_, group, _) = OpenChannel();

            // The channel starts on a range with no next step. One step back gives a top of 10,
            // and from there a next step is allowed again.
            Assert.False(group.Next.CanExecute(null));
            group.Previous.Execute(null);
            Assert.Equal(10, group.CurrentRange.Max.Value);
            Assert.True(group.Next.CanExecute(null));
        }

        [Fact]
        public void AnalogOffsetStepsAndStaysInRange()
        {
            var (_, group, panel) = OpenChannel();
            var offset = panel.VerticalTabViewModel.AnalogOffsetOptionViewModel;

            // One increase moves the offset to 2. An offset of -100 is beyond the allowed span and
            // is held at -20.
            offset.Increase.Execute(null);
            Assert.Equal(2, group.AnalogOffset.Value);
            offset.Offset = new Common.Types.Engineering.EngineeringNumber(-100, Common.Types.Engineering.EngineeringUnit.Empty);
            Assert.Equal(-20, group.AnalogOffset.Value);
        }

        [Fact]
        public void BandwidthAndLowPassFiltersShowOnTheGroup()
        {
            var (_, group, panel) = OpenChannel();
            var lowPass = panel.DspTabViewModel.LowPassFilterOptionViewModel;

            // The Limited bandwidth filter and the low-pass filter each show as enabled on the
            // group.
            panel.VerticalTabViewModel.BandwidthFilterOptionViewModel.BwFilter = "Limited";
            lowPass.On.Execute(null);

            Assert.True(group.IsBwFilterEnabled);
            Assert.True(group.IsFilterEnabled);
            // The low-pass threshold starts at the top of its range, so it cannot increase. One
            // decrease halves it to Max / 2.
            Assert.False(lowPass.Increase.CanExecute(null));
            lowPass.Decrease.Execute(null);
            Assert.Equal(lowPass.Range.Max.Value / 2, lowPass.Threshold.Value);
        }

        [Fact]
        public void ResolutionEnhancementStepsThroughEngineChoices()
        {
            var (_, group, panel) = OpenChannel();
            var resEnhance = panel.DspTabViewModel.ResEnhanceOptionViewModel;

            // Enhancement starts at its lowest choice, with no step down. One step up enables it
            // at 0.5, which is formatted with ToString so the check matches the current culture's
            // decimal mark.
            Assert.False(resEnhance.Decrease.CanExecute(null));
            resEnhance.Increase.Execute(null);

            Assert.True(group.IsResEnhanceEnabled);
            Assert.Equal(0.5.ToString(), resEnhance.SelectedValue);
        }

        [Fact]
        public void FrequencyCountingKeepsThresholdsInOrderAndInRange()
        {
            var (_, _, panel) = OpenChannel();
            var counting = panel.VerticalTabViewModel.ChannelFrequencyCountingViewModel;
            var ranges = counting.RangesViewModel;

            counting.Enable.Execute(null);
            // The upper threshold and the input range each step down once, and the input range
            // ends with a top of 10. Twenty increases of the lower threshold stop where it meets
            // the upper threshold at 0, so the lower threshold never passes the upper one.
            ranges.DecreaseUpperThresholdValue.Execute(null);
            ranges.DecreaseInputRange.Execute(null);
            for (var i = 0; i < 20; i++)
                ranges.IncreaseLowerThresholdValue.Execute(null);

            Assert.True(counting.IsEnabled && ranges.IsEnabled);
            Assert.Equal(10, ranges.InputRange.Max.Value);
            Assert.Equal(0, ranges.UpperThresholdValue.Value);
            Assert.Equal(ranges.UpperThresholdValue, ranges.LowerThresholdValue);
        }

        [Fact]
        public void ZeroOffsetAsksThenZeroes()
        {
            // The confirmation is answered with Continue. Only that one dialog appears, and it
            // names channel A before zeroing starts.
            var dialogs = UseDialogs(vm => ((ZeroOffsetConfirmationViewModel)vm).Continue.Execute(null));
            var (_, group, panel) = OpenChannel();

            panel.VerticalTabViewModel.ChannelZeroOffsetViewModel.Zero.Execute(null);

            Assert.Equal("A", Assert.IsType<ZeroOffsetConfirmationViewModel>(Assert.Single(dialogs)).ChannelName);
            Assert.True(group.IsZeroOffsetActive);
            // Reset clears the active zero offset.
            panel.VerticalTabViewModel.ChannelZeroOffsetViewModel.Reset.Execute(null);
            Assert.False(group.IsZeroOffsetActive);
        }

        [Fact]
        public void ZeroOffsetOverRangeShowsResultsAndRetries()
        {
            var retried = false;
            // Each confirmation gets Continue. The first results dialog also gets Continue, which
            // retries; the second gets Cancel.
            var dialogs = UseDialogs(vm =>
            {
                if (vm is ZeroOffsetConfirmationViewModel confirmation)
                    confirmation.Continue.Execute(null);
                else if (vm is ZeroOffsetResultsViewModel results)
                {
                    Assert.True(results.IsOverrangeWarning);
                    (retried ? results.Cancel : results.Continue).Execute(null);
                    retried = true;
                }
            });
            var (_, group, panel) = OpenChannel();
            // An offset of 20 drives the zeroing over range, so each results dialog carries the
            // over-range warning.
            panel.VerticalTabViewModel.AnalogOffsetOptionViewModel.Offset = new Common.Types.Engineering.EngineeringNumber(20, Common.Types.Engineering.EngineeringUnit.Empty);

            panel.VerticalTabViewModel.ChannelZeroOffsetViewModel.Zero.Execute(null);

            // The three dialogs are the confirmation and two results. All three finish, and the
            // cancelled retry leaves no zero offset.
            Assert.Equal(3, dialogs.Count);
            Assert.True(dialogs.All(d => d.HasFinished));
            Assert.False(group.IsZeroOffsetActive);
        }

        [Fact]
        public void ProbeListChoosesProbeOfAnOpenedKind()
        {
            var (_, group, panel) = OpenChannel();
            var probes = panel.ProbesTabViewModel.ProbeOptionViewModel;
            // The channel has a single row of probe kinds. Kind 0 starts selected; selecting kind
            // 1 opens its probes, and the first of them is x10.
            var row = Assert.Single(probes.ProbeGroupRowViewModels);
            var parents = row.ButtonRowViewModels.Current.Cast<ProbeParentButtonViewModelBase>().ToArray();

            Assert.True(parents[0].Selected);
            parents[1].SelectProbe.Execute(null);
            var x10 = row.CollapsibleViewModels.Cast<ProbeChildButtonViewModel>().First();
            x10.SelectProbe.Execute(null);

            Assert.Equal("x10", group.ProbeName);
            Assert.True(x10.Selected && parents[1].Selected);
            Assert.False(parents[0].Selected);
        }

        [Fact]
        public void ManageProbesAddsCustomProbeWithKFactorAndDeletesIt()
        {
            var (_, group, panel) = OpenChannel();
            var tab = panel.ProbesTabViewModel;
            // The K factor belongs to the first probe row. Its increase is refused until a custom
            // probe is added, and adding one raises CanExecuteChanged for it.
            var kFactor = tab.ProbeOptionViewModel.ProbeGroupRowViewModels[0].ProbeKFactorViewModel;

            Assert.False(tab.ManageProbesViewModel.DeleteProbe.CanExecute(null));
            Assert.False(kFactor.IncreaseKFactor.CanExecute(null));
            var stepsToldOfChange = 0;
            kFactor.IncreaseKFactor.CanExecuteChanged += (s, e) => stepsToldOfChange++;
            tab.ManageProbesViewModel.AddProbe.Execute(null);
            Assert.True(stepsToldOfChange > 0);
            // The second probe added is named 2 and becomes the channel's probe. After one
            // increase and an entry of 50, the K factor reads 10, not 50.
            tab.ManageProbesViewModel.AddProbe.Execute(null);
            kFactor.IncreaseKFactor.Execute(null);
            kFactor.KFactor = new Common.Types.Engineering.EngineeringNumber(50, Common.Types.Engineering.EngineeringUnit.KFactor);

            Assert.Equal("2", group.ProbeName);
            Assert.True(tab.ManageProbesViewModel.EditVisible);
            Assert.Equal(10, kFactor.KFactor.Value);
            // Deleting the custom probe puts the channel back on x1. The library keeps 4 probes:
            // the 3 built-in probes and the first custom probe added.
            tab.ManageProbesViewModel.DeleteProbe.Execute(null);
            Assert.Equal("x1", group.ProbeName);
            Assert.Equal(4, tab.ProbeOptionViewModel.Library.Probes.Count);
        }

        /// <summary>
        /// Every dialog shown is added to the returned list before the test's answer runs, so a
        /// dialog's answer can open the next one and the list keeps their order. Each dialog is
        /// cast to MessageViewModelBase, so this recorder suits only message dialogs.
        /// </summary>
        private static List<MessageViewModelBase> UseDialogs(Action<ViewModelBase> answer)
        {
            var shown = new List<MessageViewModelBase>();
            RecordingDialogs.Answer = vm =>
            {
                shown.Add((MessageViewModelBase)vm);
                answer(vm);
            };
            VelbebexIoC.Default.Register<IDialogService, RecordingDialogs>();
            return shown;
        }

        /// <summary>
        /// The container creates this recorder from its type, so the callback comes through the
        /// static Answer, which UseDialogs sets before registering. Show and ShowModal both pass
        /// the view model on, and ShowModal always answers OK.
        /// </summary>
        private class RecordingDialogs : IDialogService
        {
            public static Action<ViewModelBase> Answer;

            public void Show(ViewModelBase viewModel) => Answer(viewModel);

            public Result ShowModal(ViewModelBase viewModel)
            {
                Answer(viewModel);
                return Result.OK;
            }
        }
    }
}
