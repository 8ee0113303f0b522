/*
 * Tests the channel probe screens through their view models, acting as a user would: a main window
 * is built, a channel's options panel is opened, commands run in order, and then the channel group
 * or the selected probe is checked. The guided-flow test registers ShownDialogs with the IoC
 * container so it can catch the dialog that the editor opens and step through it. Dispose
 * unregisters it so later tests in the Host collection start without it. The other tests build the
 * details, scaling table, equation and mismatch view models straight from a LibraryProbe, without
 * a window.
 */
using System;
using System.Linq;
using AppKit;
using SerialDecodingViews;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using static Velbebex.Tests.ViewTree;

namespace Velbebex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so no two tests touch the static
    /// ShownDialogs.Last or the shared IoC registration at once.
    /// </summary>
    [Collection("Host")]
    public class ChannelsProbesTests : IDisposable
    {
        public void Dispose()
        {
            VelbebexIoC.Default.UnRegister<ShownDialogs>();
        }

        /// <summary>
        /// Opens channel A's options panel through the group's ShowPanel command. IsType fails the
        /// test if the panel shown is anything other than a channel options panel.
        /// </summary>
        private static (ChannelGroupViewModel Group, ChannelOptionsPanelViewModel Panel) OpenChannel()
        {
            var main = new MainWindowViewModel();
            var group = main.PropertiesSheet.ChannelList[0].ChannelGroupViewModel;
            group.ShowPanel.Execute(null);
            return (group, Assert.IsType<ChannelOptionsPanelViewModel>(main.OptionsPanel.CurrentOption));
        }

        [Fact]
        public void ProbeEditorSetsCustomProbeNameUnitsScalingAndLowCutoff()
        {
            var (group, panel) = OpenChannel();
            var manage = panel.ProbesTabViewModel.ManageProbesViewModel;
            VelbebexIoC.Default.Register<IDialogService, ShownDialogs>();
            // No probe is picked for editing yet, so editing is refused. AddProbe adds a custom
            // probe, and editing then opens a tabbed lightbox that ShownDialogs records.
            Assert.False(manage.EditProbeInLibrary.CanExecute(null));
            manage.AddProbe.Execute(null);
            manage.EditProbeInLibrary.Execute(null);
            var flow = Assert.IsType<TabbedLightboxViewModel>(ShownDialogs.Last);
            // The editor exists only while the flow runs; the final assertion expects it to be
            // null again after Finish.
            var editor = manage.Editor;

            editor.Details.Name = "Clamp";
            editor.Details.ProbeDetailsUnitsViewModel.UnitTypes.First(u => u.Source == ProbeUnitSource.Amps).Select.Execute(null);
            // Each NextCommand moves the flow one page on: from details to scaling, then to
            // options, then to the last page.
            flow.NextCommand.Execute(null);
            // The text 100m reads as 0.1 through its milli prefix. It is compared to 9 places
            // below because it is a floating-point result.
            editor.Scaling.ProbesScalingEquationViewModel.Gradient = "100m";
            flow.NextCommand.Execute(null);
            // Software filter 1 is the high-pass filter. One increase of the low cutoff is
            // expected to leave it at 2.
            editor.Options.SoftwareFilterSelectionOptionViewModel.SoftwareFilters[1].SelectSoftwareFilterCommand.Execute(null);
            editor.Options.ProbeOptionsLowCutoffFrequencyViewModel.IncreaseCommand.Execute(null);
            flow.NextCommand.Execute(null);
            flow.FinishCommand.Execute(null);

            var probe = panel.ProbesTabViewModel.ProbeOptionViewModel.SelectedProbe;
            Assert.Equal("Clamp", group.ProbeName);
            Assert.Equal("A", probe.Unit);
            Assert.Equal(0.1, probe.Scale, 9);
            Assert.Equal(ProbeSoftwareFilter.HighPass, probe.SoftwareFilter);
            Assert.Equal(2, probe.LowCutoff);
            Assert.Null(manage.Editor);
        }

        [Fact]
        public void ProbeDetailsNeedAFreeNameAndAShortUnit()
        {
            // The name check passed in treats x10 as already taken, so that name fails and any
            // other passes.
            var details = new ProbeDetailsViewModel(new LibraryProbe("1", 1, true), name => name != "x10");

            details.Name = "x10";
            Assert.False(details.IsValid);
            details.Name = "Mine";
            // Volts is too long a unit, while Pa is accepted and selects the pascals unit type. An
            // unrecognised short unit such as rpm falls to the Custom type.
            details.ProbeDetailsUnitsViewModel.Unit = "Volts";
            Assert.False(details.IsValid);
            details.ProbeDetailsUnitsViewModel.Unit = "Pa";
            Assert.True(details.IsValid);
            Assert.True(details.ProbeDetailsUnitsViewModel.UnitTypes.Single(u => u.IsSelected).Source == ProbeUnitSource.Pascals);
            details.ProbeDetailsUnitsViewModel.Unit = "rpm";
            Assert.Equal(ProbeUnitSource.Custom, details.ProbeDetailsUnitsViewModel.UnitTypes.Single(u => u.IsSelected).Source);
        }

        [Fact]
        public void ScalingTableNeedsTwoDistinctPairsAndKeepsAnEmptyLastRow()
        {
            var probe = new LibraryProbe("1", 1, true);
            // A new table starts with a single empty row, and that row cannot be deleted.
            var table = new ProbesScalingTableViewModel(probe);
            var first = Assert.Single(table.TableItems);
            Assert.False(first.DeleteRow.CanExecute(null));

            first.InputValue = "1";
            first.OutputValue = "10";
            // Rebuilding after a filled row adds a fresh empty row. Two pairs with the same input
            // of 1 make the table invalid until the second input becomes 2.
            table.RebuildTableRows.Execute(null);
            table.TableItems[1].InputValue = "1";
            table.TableItems[1].OutputValue = "20";
            Assert.False(table.IsTableValid);
            table.TableItems[1].InputValue = "2";
            table.RebuildTableRows.Execute(null);
            // The second rebuild leaves three rows, the last one empty. One exponent step turns V
            // into kV, so outputs 10 and 20 are applied as 10000 and 20000.
            table.IncreaseOutputExponent.Execute(null);

            Assert.True(table.IsTableValid);
            Assert.Equal(3, table.TableItems.Count);
            Assert.Equal("kV", table.OutputExponent);
            table.Apply(probe);
            Assert.Equal(new[] { 10000.0, 20000.0 }, probe.ScalingTable.Select(p => p.Value));
            // Deleting the first row leaves one pair, fewer than the two the table needs.
            first.DeleteRow.Execute(null);
            Assert.False(table.IsTableValid);
        }

        [Fact]
        public void ScalingEquationRejectsTextAndShowsExamples()
        {
            // With gradient 10 and offset 2, the last example row shows 12 V, the output for 1 V
            // at the tip. A gradient that is not a number invalidates it and blanks the examples.
            var equation = new ProbesScalingEquationViewModel(new LibraryProbe("1", 10, true));

            equation.Offset = "2";
            Assert.Equal("12 V", equation.TableItems.Last().OutputValue);
            equation.Gradient = "ten";
            Assert.False(equation.GradientValid);
            Assert.Equal(string.Empty, equation.TableItems.Last().OutputValue);
        }

        [Fact]
        public void ProbeMismatchComparesProbesAndRunsOnlyWhenForced()
        {
            var (group, panel) = OpenChannel();
            var probes = panel.ProbesTabViewModel.ProbeOptionViewModel;
            var amps = new LibraryProbe("Clamp", 1, true) { Unit = "A" };
            // The item compares channel A's probe with library probe 1, x10. It is a mismatch
            // while the channel uses another probe, a match once x10 is selected, and incompatible
            // when the selected probe measures amps.
            var item = new ProbeMismatchItemViewModel(group, probes, probes.Library.Probes[1], true);
            var ran = 0;
            var dialog = new ProbeMismatchDialogViewModel(new[] { item }, () => ran++);

            Assert.Equal(ProbeMatchItemState.Mismatch, item.State);
            probes.SelectedProbe = probes.Library.Probes[1];
            Assert.Equal(ProbeMatchItemState.Match, item.State);
            probes.Library.Add(amps);
            probes.SelectedProbe = amps;
            Assert.Equal(ProbeMatchItemState.Incompatible, item.State);
            ViewServices.RegisterMissing();
            // The real window is built around the dialog, and its force button is found by its
            // title key. Two clicks are expected to run the action only once and to finish the
            // dialog.
            var window = new ProbeMismatchWindow(dialog);
            var force = Descendants<NSButton>(window.ContentView).Single(b => b.Title == "LoadAndSave.ForceButtonText");
            for (var i = 0; i < 2; i++)
            {
                force.MouseDown(null);
                force.MouseUp(null);
            }

            Assert.Equal(1, ran);
            Assert.True(dialog.HasFinished);
        }

        [Fact]
        public void ChannelLabelsNameChannelsFromPresetsAndTakeOnlyKnownStatuses()
        {
            var main = new MainWindowViewModel();
            var groups = main.PropertiesSheet.ChannelList.Select(c => c.ChannelGroupViewModel).ToList();
            var labels = new ChannelLabelsViewportMemberViewModel(groups);
            // There is one label per channel. The second label is named from the autocomplete
            // entry it adds, and its status accepts Good but not the unknown text Broken.
            var label = labels.ChannelsCollection[1];

            label.ChannelLabelAutoCompleteListBoxVm.FilterString = "Crank";
            label.ChannelLabelAutoCompleteListBoxVm.AddListItemCommand.Execute(null);
            label.CurrentStatus = "Broken";
            label.CurrentStatus = ChannelLabelStatus.Good.ToString();

            Assert.Equal(4, labels.ChannelsCollection.Count);
            Assert.Equal("Crank", groups[1].ChannelName);
            Assert.Equal("Crank", label.Name);
            Assert.Equal("Good", label.CurrentStatus);
        }

        /// <summary>
        /// The container creates this class from its type, so the test reads the last view model
        /// shown from a static field. ShowModal always answers OK.
        /// </summary>
        private class ShownDialogs : IDialogService
        {
            public static ViewModelBase Last;

            public void Show(ViewModelBase viewModel) => Last = viewModel;

            public Result ShowModal(ViewModelBase viewModel)
            {
                Last = viewModel;
                return Result.OK;
            }
        }
    }
}
